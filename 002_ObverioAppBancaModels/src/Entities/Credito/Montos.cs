/*
 * Request body for PostMontosServicio: a user id and payment capacity.
 */
namespace Obverio.App.Banca.Models.Entities.Credito;

public class Montos
{
    public long idUsuario { get; set; }

    public int capacidadPago { get; set; }
}
