/*
 * Calls the server's SPEI endpoints under ApiUrlBase, building each URI from the stored
 * DefaultEndpoint and sending the stored Token. Each method awaits one IRequestProvider call and
 * returns its deserialized result. Failure handling differs by method. PostAsync, RecibirGetAsync,
 * SpeiQr, SpeiPush and SpeiDapp turn any exception into a null result. GetMedioPagoAgrupado
 * returns null on an exception but an empty list on a null response. MediosPago lets exceptions
 * reach the caller and maps a null response to an empty list.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Spei
{
	public class SpeiService:ISpeiService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingService;
        const string ApiUrlBase = "/api/v1/spei";

        public SpeiService(IRequestProvider requestProvider, ISettingsService settingService)
        {
            _requestProvider = requestProvider;
            _settingService = settingService;
        }

        /// <summary>
        /// Every POST in this file passes an empty string as the fourth argument.
        /// ConfigureAwait(false) lets the code after the await resume off the caller's context.
        /// Callers receive null both when the call throws and when the provider returns null.
        /// </summary>
        public async Task<ResponseGeneric<SpeiResponse>> PostAsync(SpeiRequest request)
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, $"{ApiUrlBase}");

                var response = await _requestProvider.PostAsync<ResponseGeneric<SpeiResponse>>(uri, request, _settingService.Token, "").ConfigureAwait(false);


                return response;
                
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<MedioPago>> RecibirGetAsync(long idCuentaAhorro)
        {
            try
            {
                // idCuentaAhorro goes into the query string unchanged, so a 0 or negative id is
                // sent as it is.
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase, $"recibir?idCuentaAhorro={idCuentaAhorro}");
                var response = await _requestProvider.GetAsync<List<MedioPago>>(uri, _settingService.Token);

                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike its neighbours, this method has no try/catch. A failed request surfaces as an
        /// exception, while a null response becomes an empty list.
        /// </summary>
        public async Task<List<MedioPago>> MediosPago(long idProductoAhorroEmpresa)
        {
            var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase, $"MediosPago?idProductoAhorroEmpresa={idProductoAhorroEmpresa}");
            var response = await _requestProvider.GetAsync<List<MedioPago>>(uri, _settingService.Token);
            if (response != null)
                return response;
            return new List<MedioPago>();
        }

        public async Task<List<MedioPagoAgrupado>> GetMedioPagoAgrupado(long idProductoAhorroEmpresa)
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase, $"MediosPagoAgrupado?idProductoAhorroEmpresa={idProductoAhorroEmpresa}");
                var response = await _requestProvider.GetAsync<List<MedioPagoAgrupado>>(uri, _settingService.Token);
                // An empty list here means the provider returned nothing, while null (from the
                // catch) means the request threw. Callers can tell the two apart only by checking
                // for null.
                if (response != null)
                    return response;
                return new List<MedioPagoAgrupado>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<ResponseGeneric> SpeiQr(SpeiQrRequest request)
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase, "speiqr");
                var response = await _requestProvider.PostAsync<ResponseGeneric>(uri, request, _settingService.Token, "").ConfigureAwait(false);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<ResponseGeneric> SpeiPush(SpeiPushRequest request)
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase, "speipush");
                var response = await _requestProvider.PostAsync<ResponseGeneric>(uri, request, _settingService.Token, "").ConfigureAwait(false);
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<SpeiDappResponse> SpeiDapp(SpeiDappRequest request)
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase, "dapp");
                // Unlike the other POSTs, this await has no ConfigureAwait(false), so the
                // continuation resumes on the captured context if there is one.
                return await _requestProvider.PostAsync<SpeiDappResponse>(uri, request, _settingService.Token, "");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
    
}
