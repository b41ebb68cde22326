/*
 * Fetches HR categories and HR documents for the current user and company, taking IdUser,
 * IdEmpresa, DefaultEndpoint and Token from the settings service. GetAsync drops categories with
 * Id 71 or 90 from the response before returning it, while GetDocumentosRh returns the server list
 * as it is. Both replace a null response with an empty object or list and let request exceptions
 * propagate.
 */
using Obverio.App.Banca.Models.Entities.Trabajo;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;


namespace Obverio.App.Banca.Models.Services.Trabajo
{
    public class TrabajoService:ITrabajoService
    {
        private ISettingsService _settingsService;
        private IRequestProvider _requestProvider;
        const string ApiUrlBase = "api/v1/trabajo";

        public TrabajoService(ISettingsService settingsService, IRequestProvider requestProvider)
        {
            _settingsService = settingsService;
            _requestProvider = requestProvider;
        }

        public async Task<TrabajoResponse> GetAsync()
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/categoriasRh?idEmpresa={_settingsService.IdEmpresa}&idCliente={_settingsService.IdUser}");
            var response = await _requestProvider.GetAsync<TrabajoResponse>(uri, _settingsService.Token).ConfigureAwait(false);
            if (response != null)
            {
                // Removing items in place while walking forward needs the i-- so the element that
                // slides into slot i is also checked. Each Id is written to the console before the
                // test. Example: with Ids [5, 71, 90, 8], at i = 1 the 71 is removed, giving [5,
                // 90, 8]. Then i drops to 0, the loop moves it to 1, and 90 is removed there,
                // leaving [5, 8].
                for (int i = 0; i < response.CategoriasRh.Count; i++)
                {
                    Console.WriteLine(response.CategoriasRh[i].Id);
                    if (response.CategoriasRh[i].Id == 71 || response.CategoriasRh[i].Id == 90)
                    {
                        response.CategoriasRh.RemoveAt(i);
                        i--;
                    }
                }
                return response;
            }
            return new TrabajoResponse();
            
        }

        public async Task<List<DocumentoRh>> GetDocumentosRh(long idCategoriaRh)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/documentosrh?idUsuario={_settingsService.IdUser}&idEmpresa={_settingsService.IdEmpresa}&idCategoria={idCategoriaRh}");
            var response = await _requestProvider.GetAsync<List<DocumentoRh>>(uri, _settingsService.Token).ConfigureAwait(false);
            if (response != null)
                return response;
            return new List<DocumentoRh>();
        }
        
    }
}
