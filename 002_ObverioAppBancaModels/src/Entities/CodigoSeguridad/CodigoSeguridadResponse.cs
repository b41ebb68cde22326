/*
 * Result of each security-code call: an error flag plus a message.
 */
namespace Obverio.App.Banca.Models.Entities.CodigoSeguridad;

public class CodigoSeguridadResponse
{
    public bool error { get; set; }

    public string message { get; set; }
}
