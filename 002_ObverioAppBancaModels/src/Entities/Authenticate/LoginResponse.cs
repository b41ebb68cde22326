namespace Obverio.App.Banca.Models.Entities.Authenticate;

/// <summary>
/// The session a sign-in opens, and what the app must know about the user right after it:
/// whether the account is blocked and whether this device is not the user's registered one.
/// </summary>
public class LoginResponse
{
    public string Token { get; set; }
    public string RefreshToken { get; set; }
    public DateTime FechaExpiracionToken { get; set; }
    public long IdUser { get; set; }
    public string Telefono { get; set; }
    public string Correo { get; set; }
    public bool isBlock { get; set; }
    public string blockMessage { get; set; }
    public bool cambioDispositivo { get; set; }
    public string TelefonoWhatsapp { get; set; }
    public string TelefonoSoporte { get; set; }
}
