/*
 * Looks up a postal code with a GET against the catalog path under the configured DefaultEndpoint,
 * with the code sent as the codigo_postal query parameter. Any exception, whether from building
 * the URI or from the request, is caught and returned as null. A null reply from the provider also
 * comes back as null, so callers must treat null as "no result" in both cases.
 */
using System;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities.Catalogs;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;


namespace Obverio.App.Banca.Models.Services.Catalogs.PostalCode
{
    public class PostalCodeService : IPostalCodeService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;

        private const string ApiUrlBase = "api/v1/Catalogo/codigo_postal";

        public PostalCodeService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }

        public async Task<PostalCodeResponse> PostalCodeGetAsync(string postalCode)
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, "api/v1/Catalogo/codigo_postal"+"?codigo_postal="+postalCode);

                // An empty string is passed as the second argument, where the other services pass
                // the session token from settings.
                var results = await _requestProvider.GetAsync<PostalCodeResponse>(uri,"");

                return results;

            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
