/*
 * Calls the security code (NIP) endpoints under api/v1/codigoseguridad to check whether a NIP
 * exists, verify one, send a restoration code by email or SMS, and validate a restoration code.
 * Each call is a POST with no body. Every input travels in the query string, and the session token
 * is read from ISettingsService at call time, so it must be set before any call. No method catches
 * exceptions, but each replaces a null reply with a new CodigoSeguridadResponse, so a completed
 * call never yields null.
 */
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Helpers;

namespace Obverio.App.Banca.Models.Services.CodigoSeguridad
{
    public  class CodigoSeguridadService:ICodigoSeguridadService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;

        private const string ApiUrlBase = "api/v1/codigoseguridad";

        public CodigoSeguridadService(IRequestProvider requestProvider,  ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }

        public async Task<CodigoSeguridadResponse> PostExistNipAsync()
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/existenip");
            // ConfigureAwait(false) lets the rest of the method resume without the caller's
            // synchronization context; only the null check runs after it.
            var results = await _requestProvider.PostAsync<CodigoSeguridadResponse>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            // A null reply and a default reply look the same to callers, because both arrive as a
            // freshly constructed response.
            return new CodigoSeguridadResponse();
        }

        public async Task<CodigoSeguridadResponse> PostVerifyNipAsync(string nip)
        {
            // The NIP is concatenated straight into the query string; for example, nip 1234 gives
            // api/v1/codigoseguridad/verificarnip?nip=1234.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/verificarnip?nip="+nip);
            var results = await _requestProvider.PostAsync<CodigoSeguridadResponse>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new CodigoSeguridadResponse();
        }

        public async Task<CodigoSeguridadResponse> PostRestorationEmailNipAsync(string nip)
        {
            // The new code is sent as nuevo_codigo. This method differs from
            // PostRestorationSmsNipAsync only in the path segment that picks email or phone
            // delivery.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/enviacodigorestauracionemail?nuevo_codigo="+nip);
            var results = await _requestProvider.PostAsync<CodigoSeguridadResponse>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new CodigoSeguridadResponse();
        }

        public async Task<CodigoSeguridadResponse> PostRestorationSmsNipAsync(string nip)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/enviacodigorestauraciontelefono?nuevo_codigo="+nip);
            var results = await _requestProvider.PostAsync<CodigoSeguridadResponse>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new CodigoSeguridadResponse();
        }

        public async Task<CodigoSeguridadResponse> PostRestorationCode(long idUser ,string code)
        {
            // Interpolation builds, for example, validacodigorestauracion?id=42&codigo=ABC12 for
            // idUser 42 and code ABC12. The user id is passed in by the caller rather than read
            // from settings.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + $"/validacodigorestauracion?id={idUser}&codigo={code}");
            var results = await _requestProvider.PostAsync<CodigoSeguridadResponse>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new CodigoSeguridadResponse();
        }
    }
}
