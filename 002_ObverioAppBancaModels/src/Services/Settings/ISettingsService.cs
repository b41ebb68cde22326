/*
 * Contract for the app's settings: API base address and tokens, session and login flags, user
 * identity and contact data, theme colours, the remembered user, location, biometrics, membership,
 * support phones, splash behaviour and device-change flags. The shown catalog services read
 * DefaultEndpoint as the base of their URIs.
 */
using Obverio.App.Banca.Models.Entities.Inicio;

namespace Obverio.App.Banca.Models.Services.Settings;

/// <summary>
/// The app's stored settings (see SettingsService).
/// </summary>
public interface ISettingsService
{
    string DefaultEndpoint { get; set; }
    /// <summary>
    /// BancoService sends this as the bearer token; PaisService and ActividadEconomicaService do
    /// not send it.
    /// </summary>
    string Token { get; set; }
    string RefreshToken { get; set; }
    DateTime FechaExpiracionToken { get; set; }
    string Ambiente { get; set; }
    bool Logeado { get; set; }
    bool LoginComplete { get; set; }
    string Correo { get; set; }
    string Telefono { get; set; }
    long IdUser { get; set; }
    string Nombre { get; set; }
    string ApellidoPaterno { get; set; }
    string ApellidoMaterno { get; set; }
    string NombreCompleto { get; set; }
    string PrimaryColor { get; set; }
    string SecondaryColor { get; set; }
    string TipoUsuarioRecordado { get; set; }
    string UsuarioRecordado { get; set; }
    string RegistrationId { get; set; }
    bool isBlock { get; set; }
    string blockMessage { get; set; }
    string Culture { get; set; }
    string Latitud { get; set; }
    string Longitud { get; set; }
    bool AllowGpsLocation { get; set; }
    bool AutenticacionBiometrica { get; set; }
    Membresia Membresia { get; set; }
    string TelefonoWhatsapp { get; set; }
    string TelefonoSoporte { get; set; }
    long IdEmpresa { get; set; }
    bool AccesFromLogin { get; set; }
    bool ShowSplash { get; set; }
    int SplashTime { get; set; }
    bool cambioDispositivo { get; set; }
    string AutenticacionCodigo { get; set; }
    string AutenticacionMensaje { get; set; }
}
