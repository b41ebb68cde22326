/*
 * Fetches the TerminosModel for the app identified by GlobalSetting.IdAppTienda. GetAsync writes
 * the path and query literally and joins them to the stored DefaultEndpoint. It passes an empty
 * string as the token and substitutes a new TerminosModel for a null response. Exceptions
 * propagate to the caller.
 */
using Obverio.App.Banca.Models.Entities.TerminosCondiciones;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.TerminosCondiciones
{
	public class TerminosCondicionesService:ITerminosCondicionesService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;
        const string ApiUrlBase = "api/v1/terminoscondiciones";

        public TerminosCondicionesService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }


        public async Task<TerminosModel> GetAsync()
        {
            // If IdAppTienda has never been assigned, it is null and interpolates as nothing, so
            // the query ends with an empty idAppTienda value.
            string atemp = $"api/v1/terminoscondiciones?idAppTienda={GlobalSetting.IdAppTienda}";
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, atemp);

            var response = await _requestProvider.GetAsync<TerminosModel>(uri, "").ConfigureAwait(false);

            return response ?? new TerminosModel();
        }

    }
    
}
