/*
 * Calls the discount network under api/v1/descuento for categories and subcategories,
 * location-based discount searches, ratings and rating updates, reports, actions on a discount,
 * and service providers. Every method builds its URI from the settings endpoint and sends the
 * settings token. None of them catches exceptions, and each replaces a null reply with an empty
 * list or a default-constructed object. The location searches take a latitude, a longitude and a
 * radius, which is 40 unless the caller passes another value.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Categorias;
using Obverio.App.Banca.Models.Entities.DescuentosCategorias;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.DescuentosCategorias
{
    public class DescuentoService : IDescuentoService
    {
        private readonly IRequestProvider _requestProvider;
        private readonly ISettingsService _settingsService;

        private const string ApiUrlBase = "api/v1/descuento";


        public DescuentoService(IRequestProvider requestProvider, ISettingsService settingsService)
        {
            _requestProvider = requestProvider;
            _settingsService = settingsService;
        }

        public async Task<List<Categories>> GetCategoriasAsync(string tipo)
        {
            // The tipo value is appended as the only query parameter, giving
            // api/v1/descuento/categorias?tipo= followed by the value.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/categorias" + "?tipo=" + tipo);
             var results = await _requestProvider.GetAsync<List<Categories>>(uri, _settingsService.Token).ConfigureAwait(false);
           
            if (results != null)
            {
                return results;
            }
            return new List<Categories>();
        }

        /// <summary>
        /// As an explicit interface implementation, this method can only be called through an
        /// IDescuentoService reference. It fixes the radius at 40, while SearchDescuentosAsync
        /// calls the same busqueda path with a caller-chosen radius and extra filters.
        /// </summary>
        async Task<List<Descuento>> IDescuentoService.GetCategoriaDetallesAsync(int idCategoria, string latitud, string longitud)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/busqueda?idCategoria={idCategoria}&latitud={latitud}&longitud={longitud}&radio=40");
            var results = await _requestProvider.GetAsync<List<Descuento>>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new List<Descuento>();
        }

        public async Task<List<Entities.Rating>> GetCalificacionAsync(long id_descuento, long id_usuario)
        {
            // Both ids are explicit parameters rather than being read from settings.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/calificacion?id_descuento={id_descuento}&id_usuario={id_usuario}");
            var results = await _requestProvider.GetAsync<List<Entities.Rating>>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new List<Entities.Rating>();
        }

        public async Task<Entities.ResCalificacion> SendCalificacionAsync(Entities.CalificacionDescuento calificacionDescuento)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/calificacion");
            // The POST methods here omit ConfigureAwait(false), so the rest of each one resumes on
            // the caller's captured context when there is one.
            var results = await _requestProvider.PostAsync<Entities.ResCalificacion>(uri, calificacionDescuento, _settingsService.Token, "");

            if (results != null)
            {
                return results;
            }
            return new Entities.ResCalificacion();
        }
        /*Califica un por ciento y gbtiene el resultado de si se guardo o noo*/
        public async Task<Entities.ResCalificacion> SendUpdateCalificacionAsync(Entities.UpdateCalificacionDescuento updatecalificacionDescuento)
        {
            // Uses the same ResCalificacion result type as SendCalificacionAsync, and likewise
            // returns an empty ResCalificacion on a null reply.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/updateCalificacion");
            var results = await _requestProvider.PostAsync<Entities.ResCalificacion>(uri, updatecalificacionDescuento, _settingsService.Token, "");

            if (results != null)
            {
                return results;
            }
            return new Entities.ResCalificacion();
        }
        /*Envio de reporte*/
        public async Task<Entities.ReporteDescuento> SendReporteAsync(Entities.ReporteDescuento reporteDescuento)
        {
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/reportar");
            // The reply is typed as the same ReporteDescuento that was sent. On a null reply a
            // new, empty instance is returned, not the input object.
            var results = await _requestProvider.PostAsync<Entities.ReporteDescuento>(uri, reporteDescuento, _settingsService.Token, "");

            if (results != null)
            {
                return results;
            }
            return new Entities.ReporteDescuento();
        }

        public async Task<List<Descuento>> GetRedDescuentos(decimal latitud, decimal longitud, long idCategoria = 0, int radioBusqueda = 40)
        {
            // The client id comes from settings rather than from a parameter. When idCategoria and
            // radioBusqueda are omitted, the query ends in idCategoria=0&radioBusqueda=40.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/redDescuentos?idCliente={_settingsService.IdUser}&latitud={latitud}&longitud={longitud}&idCategoria={idCategoria}&radioBusqueda={radioBusqueda}");

            var results = await _requestProvider.GetAsync<List<Descuento>>(uri, _settingsService.Token);

            if (results == null)
            {
                return new List<Descuento>();
            }

            return results;
        }

       

        public async Task<Entities.ResponseGeneric> PostAccion(Entities.AccionDescuentoRequest request)
        {

            // Posts the action request to /acciones; the result is a generic response envelope,
            // which is empty on a null reply.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, ApiUrlBase + "/acciones");
            
            var results = await _requestProvider.PostAsync<Entities.ResponseGeneric>(uri, request, _settingsService.Token, "");

            if (results != null)
            {
                return results;
            }
            return new Entities.ResponseGeneric();

        }

        public async Task<List<Proveedor>> GetProveeedores(long idCliente)
        {
            // Here idCliente is a parameter, unlike GetRedDescuentos, which reads the user id from
            // settings.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/proveedor-servicio?idCliente={idCliente}");

            var results = await _requestProvider.GetAsync<List<Proveedor>>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new List<Proveedor>();
        }

        public async Task<List<SubCategoria>> GetSubCategorias(long idCategoria)
        {
            // Subcategories of one category, selected by id_categoria in the query string; a null
            // reply becomes an empty list.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/subcategoria?id_categoria={idCategoria}");
            var results = await _requestProvider.GetAsync<List<SubCategoria>>(uri, _settingsService.Token).ConfigureAwait(false);

            if (results != null)
            {
                return results;
            }
            return new List<SubCategoria>();
        }

        public async Task<List<Descuento>> SearchDescuentosAsync(decimal latitud, decimal longitud, long idCategoria = 0, int radioBusqueda = 40, string id_proveedor = null, string nombreComercio = null, string id_especialidad = null)
        {
            // Every optional filter is always written into the query. A null string interpolates
            // as empty, so omitted filters appear as
            // id_proveedor=&nombreComercio=&id_especialidad=. The radius is sent under the name
            // radio, the same name GetCategoriaDetallesAsync uses on this path.
            var uri = UriHelper.CombineUri(_settingsService.DefaultEndpoint, $"{ApiUrlBase}/busqueda?idCategoria={idCategoria}&latitud={latitud}&longitud={longitud}&radio={radioBusqueda}&id_proveedor={id_proveedor}&nombreComercio={nombreComercio}&id_especialidad={id_especialidad}");
            var results = await _requestProvider.GetAsync<List<Descuento>>(uri, _settingsService.Token);

            if (results == null)
            {
                return new List<Descuento>();
            }

            return results;
        
        }
    }
}
