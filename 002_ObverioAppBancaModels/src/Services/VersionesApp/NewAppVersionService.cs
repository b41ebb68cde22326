/*
 * Reads app version information with a single GET to ApiUrlBase under the stored DefaultEndpoint,
 * sending the stored Token. A null response becomes a new empty VersionAppResponse, so callers get
 * either an object or an exception from the request provider, never null.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.VersionesApp
{

    public class NewAppVersionService : INewAppVersionService
    {
        ISettingsService _settingsService;
        IRequestProvider _requestProvider;
        const string ApiUrlBase = "api/v1/inicio/info";

        public NewAppVersionService(ISettingsService settingsService, IRequestProvider requestProvider)
        {
            _settingsService = settingsService;
            _requestProvider = requestProvider;
        }

        public async Task<VersionAppResponse> GetVersionAppAsync()
        {
            var  uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}");

            var response = await _requestProvider.GetAsync<VersionAppResponse>(uri, _settingsService.Token).ConfigureAwait(false);

            return response ?? new VersionAppResponse();
        }


    }
    
}
