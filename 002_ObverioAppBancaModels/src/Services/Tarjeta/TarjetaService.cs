/*
 * Sends a BloqueoDesbloqueoTarjetaRequest as a POST to ApiUrlBase plus "/bloqueotarjeta", under
 * the stored DefaultEndpoint and with the stored Token. A null response is replaced by an empty
 * BloqueoDesbloqueoTarjetaResponse, so the caller never gets null back. Exceptions from the
 * request provider are not caught and reach the caller.
 */
using Obverio.App.Banca.Models.Entities.Tarjeta;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Tarjeta
{
	public class TarjetaService: ITarjetaService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;
        const string ApiUrlBase = "api/v1/tarjeta";

        public TarjetaService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }

        #region Bloqueo Desbloqueo tarjeta
        public async Task<BloqueoDesbloqueoTarjetaResponse> PostBloqueoDesbloqueoTarjetaServicio(BloqueoDesbloqueoTarjetaRequest bloqueoDesbloqueoTarjetaRequest)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/bloqueotarjeta");
            var response = await _requestProvider.PostAsync<BloqueoDesbloqueoTarjetaResponse>(uri, bloqueoDesbloqueoTarjetaRequest, _settingsService.Token, "");
            if (response != null){ return response; }
            return new BloqueoDesbloqueoTarjetaResponse();
        }
        #endregion

    }
}
