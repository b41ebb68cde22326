/*
 * Holds a token and its user id, as returned by OptTokenAsync.
 */
namespace Obverio.App.Banca.Models.Entities.Authenticate;

public class OptTokenResponse
{
    public string Token { get; set; }

    public long IdUsuario { get; set; }
}
