/*
 * Loads the personal data for the profile screen with one GET to the perfil route, using the
 * endpoint and token held by the settings service.
 */
using Obverio.App.Banca.Models.Entities.Perfil;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Perfil
{
    public class PerfilService : IPerfilService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingService;
        private const string ApiUrlBase = "/api/v1/perfil";

        public PerfilService(IRequestProvider requestProvider, ISettingsService settingService)
        {
            _requestProvider = requestProvider;
            _settingService = settingService;
        }


        /// <summary>
        /// Obtiene los datos iniciales de la pantalla Perfil
        /// </summary>
        public async Task<DatosPersonalesResponse> DatosPersonales(long idUser)
        {
            // Unlike the other services, any exception, including one thrown while building the
            // URI, is swallowed and reported as null. A null reply also passes straight through,
            // so callers must check for null.
            try
            {
                var uri = UriHelper.CombineUri(_settingService.DefaultEndpoint, $"{ApiUrlBase}/datospersonales?id_cliente={idUser}");

                var response = await _requestProvider.GetAsync<DatosPersonalesResponse>(uri, _settingService.Token).ConfigureAwait(false);

                return response;
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}
