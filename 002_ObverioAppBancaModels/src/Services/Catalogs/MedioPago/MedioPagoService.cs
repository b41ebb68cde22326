using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Catalogs.MedioPago;

public class MedioPagoService : IMedioPagoService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;
    private const string ApiUrlBase = "api/v1/Catalogo/medio_pago";

    public MedioPagoService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<List<Entities.MedioPago>> GetAsync()
    {
        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase);
        var response = await _requestProvider.GetAsync<List<Entities.MedioPago>>(uri, _settingsService.Token).ConfigureAwait(false);
        return response ?? new List<Entities.MedioPago>();
    }
}
