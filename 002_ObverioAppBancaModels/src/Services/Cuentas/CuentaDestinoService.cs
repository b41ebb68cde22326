/*
 * Manages transfer recipients under /api/v1/destinatario: listing them, saving one (in two
 * variants), and deleting one by id. Each call builds its URI from the settings endpoint, sends
 * the settings token and catches every exception. What a failure returns differs by method: the
 * list, save and wrapped-save calls return null, while DeleteAsync returns an empty
 * ResponseGeneric.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Cuentas
{
    public class CuentaDestinoService : ICuentaDestinoService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingService;
 
        private const string ApiUrlBase = "/api/v1/destinatario";

        /// <summary>
        /// The second parameter is an ISettingsService despite its name, and it is stored as
        /// _settingService.
        /// </summary>
        public CuentaDestinoService(IRequestProvider requestProvider, ISettingsService serviceProvider)
        {
            _requestProvider = requestProvider;
            _settingService = serviceProvider;
        }

        public async Task<List<DestinatarioResponse>> GetAsync()
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase + "/lista");
                var results = await _requestProvider.GetAsync<List<DestinatarioResponse>>(uri, _settingService.Token).ConfigureAwait(false);

                // A null reply becomes an empty list, so null from this method can only mean an
                // exception was caught.
                return results ?? new List<DestinatarioResponse>();
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }

        public async Task<DestinatarioResponse> PostAsync(string banco, string clabe, string alias)
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase + "/guardar");
                // An anonymous object with the properties Banco, Clabe and Alias carries the three
                // values as the request body.
                var destinatario = new 
                {
                    Banco = banco, 
                    Clabe=clabe,
                    Alias=alias
                 };
                var results = await _requestProvider.PostAsync<DestinatarioResponse>(uri, destinatario, _settingService.Token, "").ConfigureAwait(false);

                // The reply is returned unchanged, so null may mean either a null reply or a
                // caught exception.
                return results;
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }

        public async Task<ResponseGeneric> DeleteAsync(long id)
        {
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, ApiUrlBase + $"/eliminar?id={id}");
                // Sends a DELETE with the recipient id in the query string; for example, id 7
                // gives /api/v1/destinatario/eliminar?id=7.
                var results = await _requestProvider.DeleteAsync<ResponseGeneric>(uri, _settingService.Token).ConfigureAwait(false);
                return results;
            }
            catch (System.Exception ex)
            {
                // An exception yields a default ResponseGeneric, while a null reply from the
                // provider passes through as null.
                return new ResponseGeneric();
            }
        }

        public async Task<ResponseGeneric<DestinatarioResponse>> PostAsyncGuardarDestinatario(string banco, string clabe, string alias)
        {
            try
            {
                // This path repeats the ApiUrlBase prefix written out in full. The reply is typed
                // as ResponseGeneric<DestinatarioResponse> rather than a bare
                // DestinatarioResponse.
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, "/api/v1/destinatario/guardarDestinatario");
                var destinatario = new
                {
                    Banco = banco,
                    Clabe = clabe,
                    Alias = alias
                };
                var results = await _requestProvider.PostAsync<ResponseGeneric<DestinatarioResponse>>(uri, destinatario, _settingService.Token, "").ConfigureAwait(false);

                return results;
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }
    }
}
