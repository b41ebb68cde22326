/*
 * Reads the bank catalog with the session token from ISettingsService and returns an empty list
 * when the deserialized answer is null; a non-success answer surfaces as the request provider's
 * exception.
 */
using Obverio.App.Banca.Models.Entities.Catalogs;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Catalogs.Bancos;

public class BancoService : IBancoService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;
    private const string ApiUrlBase = "api/v1/Catalogo";

    public BancoService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<List<BancoResponse>> GetAsync()
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/bancos");
        // Token is read on each call, so a token stored after login is used without rebuilding the
        // service.
        var response = await _requestProvider.GetAsync<List<BancoResponse>>(uri, _settingsService.Token).ConfigureAwait(false);
        return response ?? new List<BancoResponse>();
    }
}
