/*
 * Process-wide static values for the endpoint, colours, culture, app identity, login state and
 * credentials. They are held in memory only and lost when the process ends. Several names match
 * SettingsService properties, but the two are separate stores, so assigning one never updates the
 * other. Every property is null or its type's default until some caller assigns it.
 */
using System.Globalization;

namespace Obverio.App.Banca.Models.Services.Settings
{
    public static class GlobalSetting
    {
        public static string DefaultEndpoint { get; set; }
        public static string PrimaryColor { get; set; }
        public static string SecondaryColor { get; set; }
        public static CultureInfo Culture { get; set; }
        public static string IdAppTienda { get; set; }
        public static bool Logeado { get; set; }
        public static string AppTitle { get; set; }
        public static string AppTitleShort { get; set; }
        public static string Ambiente { get; set; }
        public static string IosSecret { get; set; }
        public static string AndroidSecret { get; set; }
        public static string RegistrationId { get; set; }
        public static string RegistrationMessage { get; set; }
        public static string UserName { get; set; }
        public static string Password { get; set; }
        public static string AutenticacionCodigo { get; set; }
        public static string AutenticacionMensaje { get; set; }
    }
}
