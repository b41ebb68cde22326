/*
 * Calls the time-clock routes: it validates a check from a request body, asks whether the current
 * user has biometric enrolment, and completes that enrolment. The user id comes from the settings
 * service rather than from parameters, so IdUser, DefaultEndpoint and Token must be set before any
 * call. Each method awaits with ConfigureAwait(false) and replaces a null reply with a
 * ResponseGeneric built from (true, "") instead of returning null.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.RelojChecador;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.RelojChecador
{
    public class RelojChecadorService : IRelojChecadorService
    {
        ISettingsService _settingsService;
        IRequestProvider _requestProvider;
        private const string ApiUrlBase = "api/v1/relojchecador";

        public RelojChecadorService(ISettingsService settingsService, IRequestProvider requestProvider)
        {
            _settingsService = settingsService;
            _requestProvider = requestProvider;

        }

        /// <summary>
        /// valida
        /// </summary>
        public async Task<ResponseGeneric<RelojChecadorResponse>> PostAsync(RelojChecadorRequest request)
        {
            // The same settings value goes in as id_usuario here but as idUser in
            // RevisaEnrolamiento; the two routes use different query names, so keep each as
            // written.
            var url = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/valida?id_usuario={_settingsService.IdUser}");

            var response = await _requestProvider.PostAsync<ResponseGeneric<RelojChecadorResponse>>(url, request, _settingsService.Token, "").ConfigureAwait(false);

            // A null reply becomes ResponseGeneric<RelojChecadorResponse>(true, ""), so callers
            // never receive null from this method.
            if (response == null)
                return new ResponseGeneric<RelojChecadorResponse>(true, "");

            return response;
        }

        /// <summary>
        /// Revisa si el usuario esta enrolado para firma biométrica
        /// </summary>
        public async Task<ResponseGeneric> RevisaEnrolamiento()
        {
            var url = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/revisaenrolamiento?idUser={_settingsService.IdUser}");

            var response = await _requestProvider.GetAsync<ResponseGeneric>(url, _settingsService.Token).ConfigureAwait(false);

            if (response == null)
                return new ResponseGeneric(true, "");

            return response;
        }

        /// <summary>
        /// Realiza Enrolamiento
        /// </summary>
        public async Task<ResponseGeneric> CompletaEnrolamiento(CompletaEnrolamientoRequest request)
        {
            // The route is written in full rather than built from ApiUrlBase, though it names the
            // same prefix, so changing ApiUrlBase will not move this call.
            var url = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"api/v1/relojchecador/completaenrolamiento");

            var response = await _requestProvider.PostAsync<ResponseGeneric>(url, request, _settingsService.Token, "").ConfigureAwait(false);

            if (response == null)
                return new ResponseGeneric(true, "");

            return response;
        }
    }
}
