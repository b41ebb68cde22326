/*
 * Holds an account's balance, the time it was last updated and its list of movements.
 */
namespace Obverio.App.Banca.Models.Entities;

public class DetalleCuenta
{
    public decimal Saldo { get; set; }
    public DateTime FechaActualizacion { get; set; }
    public List<Movimiento> Movimientos { get; set; }
}
