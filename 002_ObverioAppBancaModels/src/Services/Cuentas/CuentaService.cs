/*
 * Reads account data under api/v1/cuenta: the monthly statement periods of a savings account and
 * the detail of one account, each request sending the settings token. The two methods handle
 * failure differently. EstadoCuentaMesAsync turns exceptions into null and passes a null reply
 * through as null. GetDetalleCuenta lets exceptions propagate and replaces a null reply with an
 * empty DetalleCuenta.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Cuentas
{
    public class CuentaService:ICuentaService 
    {
        private IRequestProvider _requestProvider;
        private ISettingsService _settingService;
        private const string ApiUrlBase = "api/v1/cuenta";
        public CuentaService(IRequestProvider requestProvider, ISettingsService settingService)
        {
            _requestProvider = requestProvider;
            _settingService = settingService;
        }
        public async Task<List<EstadoCuentaMes>> EstadoCuentaMesAsync(long idCuentaAhorro)
        {
            try
            {
                // The base path and the relative part are passed to CombineUri as separate
                // arguments, unlike GetDetalleCuenta, which joins them itself with a slash.
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase, $"estadocuentameses?idCuentaAhorro={idCuentaAhorro}");
                var results = await _requestProvider.GetAsync<List<EstadoCuentaMes>>(uri, _settingService.Token);
                return results;

            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<DetalleCuenta> GetDetalleCuenta(int idCuenta)
        {
            var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase + $"/detallecuenta?idCuenta={idCuenta}");
            var results = await _requestProvider.GetAsync<DetalleCuenta>(uri, _settingService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new DetalleCuenta();
        }
    }
}
