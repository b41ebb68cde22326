/*
 * Wraps a Movimiento list under the lowercase property movimientos, with no attribute mapping.
 */
namespace Obverio.App.Banca.Models.Entities.Movimientos;

public class MovimientoResponse
{
    public List<Movimiento> movimientos { get; set; }
}
