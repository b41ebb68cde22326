/*
 * Sends a geolocation request body by POST to a fixed path under the configured default endpoint,
 * with the stored token, and returns the deserialized response. Any exception thrown while
 * building the URI or sending the request is swallowed and becomes a null result, so callers must
 * check for null instead of catching.
 */
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities.Geolocalizacion;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;


namespace Obverio.App.Banca.Models.Services.Geolocalizacion;

public class GeolocalizacionService : IGeolocalizacionService

{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;

    /// <summary>
    /// Relative path that UriHelper.CombineUri joins onto _settingsService.DefaultEndpoint on every
    /// call.
    /// </summary>
    private const string ApiUrlBase = "api/v1/geolocalizacion/geolocalizacion";

    public GeolocalizacionService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<GeolocalizacionResponse> PostGeolocalizacionServicio (GeolocalizacionRequest geolocalizacionRequest)
    {
        try
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase);
                
            GeolocalizacionResponse geolocalizacionResponse = await _requestProvider.PostAsync<GeolocalizacionResponse>(uri, geolocalizacionRequest, _settingsService.Token).ConfigureAwait(false);
            
            return geolocalizacionResponse;
        }
        catch (System.Exception)
        {
            return null;
        }
    }
}
