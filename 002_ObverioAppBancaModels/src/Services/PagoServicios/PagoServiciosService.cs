/*
 * Wraps the bill-payment endpoints. Each method joins the settings' default endpoint with the
 * shared base path and a route, calls the request provider with the stored token, and hands back
 * the parsed result. None of the methods returns null to callers: when the provider yields null,
 * they substitute an empty list, a default response or a receipt flagged as an error. The settings
 * service must already hold the endpoint and token, since both are read on every request.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.PagoServicios;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using System.Net.Http;

namespace Obverio.App.Banca.Models.Services.PagoServicios
{
        public class PagoServiciosService : IPagoServiciosService
        {
            private readonly IRequestProvider _requestProvider;
            private readonly ISettingsService _settingsService;
            private const string ApiUrlBase = "api/v1/PagoServicio";

        public PagoServiciosService(IRequestProvider requestProvider, ISettingsService settingsService)
            {
                _requestProvider = requestProvider;
                _settingsService = settingsService;
            }

            /// <summary>
            /// Example: idCuentaAhorro 15 gives the relative path
            /// api/v1/PagoServicio/recurrentes?idCuentaAhorro=15, which is joined onto
            /// DefaultEndpoint.
            /// </summary>
            public async Task<List<ServicioRecurrente>> GetServiciosRecurrentes(int idCuentaAhorro)
            {
                var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase + "/recurrentes?idCuentaAhorro=" + idCuentaAhorro}");

                var response = await _requestProvider.GetAsync<List<ServicioRecurrente>>(uri, _settingsService.Token);

                // A null reply becomes an empty list, so pages can bind or iterate the result
                // without a null check; to callers, a failed call and an empty result look the
                // same.
                if (response == null)
                {
                    var oListResponse = new List<ServicioRecurrente>();

                    return oListResponse;
                }

                return response;
            }



        /// <summary>
        /// Fetches the catalogue of payable services from the /servicio route and, like the other
        /// list queries, maps a null reply to an empty list.
        /// </summary>
        public async Task<List<Servicio>> GetServicios()
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase + "/servicio"}");

            var response = await _requestProvider.GetAsync<List<Servicio>>(uri, _settingsService.Token);

            if (response == null)
            {
                var oListResponse = new List<Servicio>();

                return oListResponse;
            }

            return response;
        }

        /// <summary>
        /// Realiza el pago del servicio.
        /// </summary>
        /// <param name="pagoServicio">Servicio a pagar.</param>
        /// <returns>Comprobante del pago realizado.</returns>
        public async Task<ComprobanteServicio> PostComprobanteServicio(PagoServicio pagoServicio)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase + "/pago"}");

            // The server wraps the receipt in ResponseGeneric, so the error flag and message are
            // checked before Result is unwrapped.
            var response = await _requestProvider.PostAsync<ResponseGeneric<ComprobanteServicio>>(uri, pagoServicio, _settingsService.Token);

            // On a server error the caller gets a ComprobanteServicio carrying the error flag and
            // the server's message, which the payment page shows.
            if (response == null || response.Error)
            {
                // When response itself is null, the null-conditional leaves message null, so only
                // the error flag is set.
                var oComprobanteServicio = new ComprobanteServicio { error = true, message = response?.Message };

                return oComprobanteServicio;
            }

            return response.Result;
        }

            /// <summary>
            /// Obtiene la lista de ayudas para pago de servicios
            /// </summary>
            /// <param name="servicio">Nombre del servicio</param>
            public async Task<List<AyudaPagoServicio>> GetAyudaPagoServicios(string servicio, string producto)
            {
                // Example: servicio "agua" and producto "basica" produce
                // /ayuda?servicio=agua&nombreProducto=basica; both values are inserted exactly as
                // passed.
                var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase + "/ayuda?servicio=" + servicio + "&nombreProducto=" + producto }");

                var response = await _requestProvider.GetAsync<List<AyudaPagoServicio>>(uri, _settingsService.Token);

                if (response == null)
                {
                    var oListResponse = new List<AyudaPagoServicio>();

                    return oListResponse;
                }

                return response;
            }


            public async Task<PagoFrecuenteResponse> PostPagoFrecuenteServicio(PagoFrecuente pagoFrecuente)
            {
                var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase + "/pagofrecuente"}");

                var response = await _requestProvider.PostAsync<PagoFrecuenteResponse>(uri, pagoFrecuente, _settingsService.Token);

                // A null reply becomes a default-constructed PagoFrecuenteResponse, so this method
                // gives callers no separate sign that the call failed.
                if (response == null)
                {
                    var oPagoFrecuenteResponse = new PagoFrecuenteResponse();

                    return oPagoFrecuenteResponse;
                }

                return response;
            }
        }
}
