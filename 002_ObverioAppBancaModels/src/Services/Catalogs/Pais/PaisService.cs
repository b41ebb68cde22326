/*
 * Reads three catalogs used at enrolment from sibling paths under api/v1/Catalogo on
 * DefaultEndpoint: countries, nationalities and federal entities. Each method builds its URI and
 * sends a GET with an empty token, so no session is needed. Each replaces a null result with an
 * empty list, so callers can bind the result without a null check.
 */
using Obverio.App.Banca.Models.Entities.Catalogs;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Catalogs.Pais;

/// <summary>
/// Country, nationality and state catalogs; used during enrolment, so no session token is sent.
/// </summary>
public class PaisService : IPaisService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;
    private const string ApiUrlBase = "api/v1/Catalogo";

    public PaisService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<List<PaisResponse>> PaisGetAsync()
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/paises");
        // The same empty list is returned for a body that deserializes to null and for a JSON
        // empty array; error statuses are thrown, not folded into the empty list.
        var response = await _requestProvider.GetAsync<List<PaisResponse>>(uri, "").ConfigureAwait(false);
        return response ?? new List<PaisResponse>();
    }

    public async Task<List<PaisNacionalidadResponse>> PaisNacionalidadGetAsync()
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/pais_nacionalidad");
        var response = await _requestProvider.GetAsync<List<PaisNacionalidadResponse>>(uri, "").ConfigureAwait(false);
        return response ?? new List<PaisNacionalidadResponse>();
    }

    public async Task<List<EntidadFederativaResponse>> EntidadFederativaGetAsync()
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/entidad_federativa");
        var response = await _requestProvider.GetAsync<List<EntidadFederativaResponse>>(uri, "").ConfigureAwait(false);
        return response ?? new List<EntidadFederativaResponse>();
    }
}
