/*
 * Fetches one page of the economic-activity catalog filtered by a search text. The query string
 * carries pagina, registros and busqueda, the request goes through IRequestProvider with an empty
 * token, and a null result becomes an empty list.
 */
using Obverio.App.Banca.Models.Entities.Catalogs;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Catalogs.ActividadEconomica;

/// <summary>
/// Page of the economic activities whose name matches busqueda; no session token (enrolment).
/// </summary>
public class ActividadEconomicaService : IActividadEconomicaService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;
    private const string ApiUrlBase = "api/v1/Catalogo/actividad_economica";

    public ActividadEconomicaService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<List<ActividadEconomicaResponse>> GetAsync(int pagina, int registros, string busqueda)
    {
        // The values go into the query as given; for example pagina 2, registros 20 and busqueda
        // "agri" end the path with ?pagina=2&registros=20&busqueda=agri.
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}?pagina={pagina}&registros={registros}&busqueda={busqueda}");
        // With RequestProvider, the empty token means no Authorization header is sent.
        var response = await _requestProvider.GetAsync<List<ActividadEconomicaResponse>>(uri, "").ConfigureAwait(false);
        return response ?? new List<ActividadEconomicaResponse>();
    }
}
