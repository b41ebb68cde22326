/*
 * Reads pages of account movements and requests a transaction receipt from the movements API,
 * attaching the stored token to both calls. The movement list falls back to an empty list on a
 * null reply. The receipt call returns null on a null reply or on any exception.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities;
using static Obverio.App.Banca.Models.Entities.Movimientos.ComprobanteResponse;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Movimientos;

public class MovimientoService : IMovimientoService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;

    private const string ApiUrlBase = "api/v1/Movimiento";

    public MovimientoService(IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    /// <summary>
    /// Sends the id, page size (registros), page number and search text as query parameters. For
    /// example, id 3, 20 records, page 2 and search "pago" give
    /// ?id=3&amp;registros=20&amp;pagina=2&amp;busqueda=pago.
    /// </summary>
    public async Task<List<Entities.Movimiento>> GetMovimientosAsync(int id, int registros, int page, string busqueda)
    {

        var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}?id={id}&registros={registros}&pagina={page}&busqueda={busqueda}");

        var movimientos = await _requestProvider.GetAsync<List<Entities.Movimiento>>(uri, _settingsService.Token).ConfigureAwait(false);

        if (movimientos != null)
        {
            return movimientos;
        }

        return new List<Entities.Movimiento>();

    }
    

    public async Task<Comprobante> ComprobanteAsync(long idCuenta, long idTransaccion)
    {
        try
        {
            // This CombineUri overload takes the endpoint, the base path and the comprobante query
            // as three pieces. No request object is passed to PostAsync; the ids travel only in
            // the query string.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase, $"comprobante?id_cuenta_ahorro={idCuenta}&id_transaccion={idTransaccion}");

            var transferencia = await _requestProvider.PostAsync<Comprobante>(uri, _settingsService.Token).ConfigureAwait(false);

            return transferencia;
        }
        catch (System.Exception)
        {
            return null;
        }

    }
}
