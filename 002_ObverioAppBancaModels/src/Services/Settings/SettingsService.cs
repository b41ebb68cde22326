/*
 * Implements ISettingsService as a thin wrapper over the platform Preferences key-value store, so
 * every value survives app restarts. Each property uses its own name, via nameof, as the key and
 * returns a fixed default when that key has never been written. Most values are stored directly as
 * strings, booleans, ints or longs. The token expiry is stored as ticks and Membresia as a JSON
 * string. The other services in this document read DefaultEndpoint, Token, IdUser and IdEmpresa
 * from here to build and authorise their requests.
 */
using Obverio.App.Banca.Models.Entities.Inicio;
using Newtonsoft.Json;

namespace Obverio.App.Banca.Models.Services.Settings
{
	public class SettingsService : ISettingsService
    {

        #region UrlBase
       

        /// <summary>
        /// Base URL that every service in this document passes to UriHelper.CombineUri. It is empty
        /// until set, so a request built before it is assigned starts from an empty base.
        /// </summary>
        public string DefaultEndpoint
        {
            get => Preferences.Get(nameof(DefaultEndpoint), "");
            set => Preferences.Set(nameof(DefaultEndpoint), value);
        }
        #endregion

        /// <summary>
        /// SpeiService, TarjetaService, TrabajoService and NewAppVersionService send this with
        /// their requests, while TerminosCondicionesService passes an empty string instead.
        /// Defaults to empty.
        /// </summary>
        public string Token
        {
            get => Preferences.Get(nameof(Token), "");
            set => Preferences.Set(nameof(Token), value);
        }

        public string RefreshToken
        {
            get => Preferences.Get(nameof(RefreshToken), "");
            set => Preferences.Set(nameof(RefreshToken), value);
        }

        /// <summary>
        /// Persisted as a long of DateTime.Ticks and rebuilt with new DateTime(ticks), so the Kind
        /// of the assigned value is not kept. When nothing has been stored, the getter yields a
        /// moment one tick before now, so a comparison against the current time sees it as already
        /// past. Example: a read at ticks T with no stored value gives T - 1.
        /// </summary>
        public DateTime FechaExpiracionToken
        {
            get => new DateTime(Preferences.Get(nameof(FechaExpiracionToken), DateTime.Now.Ticks - 1));
            set => Preferences.Set(nameof(FechaExpiracionToken), value.Ticks);
        }

        public string Ambiente
        {
            get => Preferences.Get(nameof(Ambiente), "");
            set => Preferences.Set(nameof(Ambiente), value);
        }

        public string User
        {
            get => Preferences.Get(nameof(User), "");

            set => Preferences.Set(nameof(User), value);
        }

        public string Password
        {
            get => Preferences.Get(nameof(Password), "");

            set => Preferences.Set(nameof(Password), value);
        }

        /// <summary>
        /// Uses a separate key from LoginComplete and from the in-memory GlobalSetting.Logeado, so
        /// setting one does not change the others.
        /// </summary>
        public bool Logeado
        {
            get => Preferences.Get(nameof(Logeado), false);
            set => Preferences.Set(nameof(Logeado), value);
        }
        public bool LoginComplete
        {
            get => Preferences.Get(nameof(LoginComplete), false);

            set => Preferences.Set(nameof(LoginComplete), value);
        }

        public string ProfilePicture
        {
            get => Preferences.Get(nameof(ProfilePicture), "");

            set => Preferences.Set(nameof(ProfilePicture), value);
        }

        public string Correo
        {
            get => Preferences.Get(nameof(Correo), "");

            set => Preferences.Set(nameof(Correo), value);
        }

        public string Telefono
        {
            get => Preferences.Get(nameof(Telefono), "");

            set => Preferences.Set(nameof(Telefono), value);
        }

        /// <summary>
        /// Defaults to 0 when unset. TrabajoService puts this value into its query strings, so an
        /// unset value is sent as 0.
        /// </summary>
        public long IdUser
        {
            get => Preferences.Get(nameof(IdUser), (long)0);

            set => Preferences.Set(nameof(IdUser), value);
        }

        public string Nombre
        {
            get => Preferences.Get(nameof(Nombre), "");

            set => Preferences.Set(nameof(Nombre), value);
        }

        public string ApellidoPaterno
        {
            get => Preferences.Get(nameof(ApellidoPaterno), "");

            set => Preferences.Set(nameof(ApellidoPaterno), value);
        }

        public string ApellidoMaterno
        {
            get => Preferences.Get(nameof(ApellidoMaterno), "");

            set => Preferences.Set(nameof(ApellidoMaterno), value);
        }

        public string NombreCompleto
        {
            get => Preferences.Get(nameof(NombreCompleto), "");

            set => Preferences.Set(nameof(NombreCompleto), value);
        }

        public string PrimaryColor
        {
            get => Preferences.Get(nameof(PrimaryColor), "");

            set => Preferences.Set(nameof(PrimaryColor), value);
        }

        public string SecondaryColor
        {
            get => Preferences.Get(nameof(SecondaryColor), "");

            set => Preferences.Set(nameof(SecondaryColor), value);
        }

        public string TipoUsuarioRecordado
        {
            get => Preferences.Get(nameof(TipoUsuarioRecordado), "");

            set => Preferences.Set(nameof(TipoUsuarioRecordado), value);
        }

        public string UsuarioRecordado
        {
            get => Preferences.Get(nameof(UsuarioRecordado), "");

            set => Preferences.Set(nameof(UsuarioRecordado), value);
        }

        public string RegistrationId
        {
            get => Preferences.Get(nameof(RegistrationId), "");

            set => Preferences.Set(nameof(RegistrationId), value);
        }

        public string DeviceId
        {
            get => Preferences.Get(nameof(DeviceId), "");

            set => Preferences.Set(nameof(DeviceId), value);
        }

        /// <summary>
        /// Defaults to 1, not 0, when never stored.
        /// </summary>
        public int Platform
        {
            get => Preferences.Get(nameof(Platform), (int)1);

            set => Preferences.Set(nameof(Platform), value);
        }

        /// <summary>
        /// Defaults to true, so it reads as enabled until it is explicitly turned off.
        /// AutenticacionBiometrica is a separate key with the same default.
        /// </summary>
        public bool Biometrico
        {
            get => Preferences.Get(nameof(Biometrico), true);
            set => Preferences.Set(nameof(Biometrico), value);
        }
        /// <summary>
        /// isBlock and blockMessage are independent keys that default to false and empty. The store
        /// does not keep them in step with each other.
        /// </summary>
        public bool isBlock
        {
            get => Preferences.Get(nameof(isBlock), false);
            set => Preferences.Set(nameof(isBlock), value);
        }
        public string blockMessage
        {
            get => Preferences.Get(nameof(blockMessage), "");
            set => Preferences.Set(nameof(blockMessage), value);
        }

        #region Culture
        /// <summary>
        /// Culture and Region are plain strings that are empty when unset. Nothing here converts
        /// them to a CultureInfo, unlike GlobalSetting.Culture, which holds a CultureInfo directly.
        /// </summary>
        public string Culture
        {
            get => Preferences.Get(nameof(Culture), "");
            set => Preferences.Set(nameof(Culture), value);
        }
        public string Region
        {
            get => Preferences.Get(nameof(Region), "");
            set => Preferences.Set(nameof(Region), value);
        }
        #endregion
       

        #region GPS
        /// <summary>
        /// Coordinates are stored as text with a default of "0", so an unset location reads as 0,0
        /// once parsed rather than as empty.
        /// </summary>
        public string Latitud
        {
            get => Preferences.Get(nameof(Latitud), "0");
            set => Preferences.Set(nameof(Latitud), value);
        }
        
        public string Longitud
        {
            get => Preferences.Get(nameof(Longitud), "0");
            set => Preferences.Set(nameof(Longitud), value);
        }
        public bool AllowGpsLocation
        {
            get => Preferences.Get(nameof(AllowGpsLocation), true);
            set => Preferences.Set(nameof(AllowGpsLocation), value);
        }

        public bool AutenticacionBiometrica
        {
            get => Preferences.Get(nameof(AutenticacionBiometrica), true);
            set => Preferences.Set(nameof(AutenticacionBiometrica), value);
        }
        #endregion

        #region ha
        /// <summary>
        /// Kept as a JSON string via Newtonsoft.Json. A null value is written as an empty string,
        /// and an empty or missing value reads back as null. Each get deserializes a new Membresia,
        /// so changing the returned object has no effect on what is stored until it is assigned
        /// back.
        /// </summary>
        public Membresia Membresia {
            get {
                string result = Preferences.Get(nameof(Membresia), "");
                if(!string.IsNullOrEmpty(result))
                    return JsonConvert.DeserializeObject<Membresia>(result);
                return null;
            }
            set {
                string data = "";
                if(value != null)
                    data = JsonConvert.SerializeObject(value);
                Preferences.Set(nameof(Membresia), data);
            }
        }
        #endregion

        public string TelefonoWhatsapp
        {
            get => Preferences.Get(nameof(TelefonoWhatsapp), "");
            set => Preferences.Set(nameof(TelefonoWhatsapp), value);
        }
        public string TelefonoSoporte
        {
            get => Preferences.Get(nameof(TelefonoSoporte), "");
            set => Preferences.Set(nameof(TelefonoSoporte), value);
        }

        /// <summary>
        /// Defaults to 0. TrabajoService sends it as idEmpresa in both of its requests.
        /// </summary>
        public long IdEmpresa
        {
            get => Preferences.Get(nameof(IdEmpresa), (long)0);
            set => Preferences.Set(nameof(IdEmpresa), value);
        }

        public bool AccesFromLogin
        {
            get => Preferences.Get(nameof(AccesFromLogin), false);
            set => Preferences.Set(nameof(AccesFromLogin), value);
        }

        public bool ShowSplash
        {
            get => Preferences.Get(nameof(ShowSplash), false);
            set => Preferences.Set(nameof(ShowSplash), value);
        }

        /// <summary>
        /// Defaults to 1500 when never stored.
        /// </summary>
        public int SplashTime
        {
            get => Preferences.Get(nameof(SplashTime), 1500);
            set => Preferences.Set(nameof(SplashTime), value);
        }

        public bool cambioDispositivo
        {
            get => Preferences.Get(nameof(cambioDispositivo), false);
            set => Preferences.Set(nameof(cambioDispositivo), value);
        }
        
        /// <summary>
        /// Persisted counterparts of GlobalSetting.AutenticacionCodigo and AutenticacionMensaje.
        /// The two stores are independent of each other.
        /// </summary>
        public string AutenticacionCodigo
        {
            get => Preferences.Get(nameof(AutenticacionCodigo), "");
            set => Preferences.Set(nameof(AutenticacionCodigo), value);
        }
        public string AutenticacionMensaje
        {
            get => Preferences.Get(nameof(AutenticacionMensaje), "");
            set => Preferences.Set(nameof(AutenticacionMensaje), value);
        }

    }
}
