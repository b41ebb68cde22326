/*
 * Pairs a code with the DateTime at which it expires.
 */
namespace Obverio.App.Banca.Models.Entities.Notificaciones;

public class AutorizacionTransferencia
{
    public string Codigo { get; set; }
    public DateTime FechaExpiracion { get; set; }
}
