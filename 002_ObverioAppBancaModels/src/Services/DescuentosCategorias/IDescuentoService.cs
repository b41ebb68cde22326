/*
 * Discount network contract covering categories, subcategories, providers, ratings, rating
 * updates, reports, user actions and location-based searches.
 */
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Categorias;
using Obverio.App.Banca.Models.Entities.DescuentosCategorias;

namespace Obverio.App.Banca.Models.Services.DescuentosCategorias;

public interface IDescuentoService
{
    /// <summary>
    /// tipo defaults to null, so callers may leave it out.
    /// </summary>
    Task<List<Categories>> GetCategoriasAsync(string tipo = null);
    Task<List<Descuento>> GetCategoriaDetallesAsync(int idCategoria, string latitud, string longitud);
    Task<List<Rating>> GetCalificacionAsync(long id_descuento, long id_usuario);
    Task<ResCalificacion> SendCalificacionAsync(CalificacionDescuento calificacionDescuento);
    Task<ResCalificacion> SendUpdateCalificacionAsync(UpdateCalificacionDescuento updatecalificacionDescuento);
    Task<ReporteDescuento> SendReporteAsync(ReporteDescuento reporteDescuento);
    /// <summary>
    /// idCategoria 0 and radioBusqueda 40 apply when omitted. Coordinates are decimals here, but
    /// strings in GetCategoriaDetallesAsync.
    /// </summary>
    Task<List<Descuento>> GetRedDescuentos(decimal latitud, decimal longitud, long idCategoria = 0, int radioBusqueda = 40);
    Task<ResponseGeneric> PostAccion(AccionDescuentoRequest request);
    Task<List<Proveedor>> GetProveeedores(long idCliente);
    Task<List<SubCategoria>> GetSubCategorias(long idCategoria);
    /// <summary>
    /// Same defaults as GetRedDescuentos, plus optional provider, business-name and specialty
    /// filters that default to null. The provider and specialty ids are strings here, while
    /// GetProveeedores takes a long.
    /// </summary>
    Task<List<Descuento>> SearchDescuentosAsync(decimal latitud, decimal longitud, long idCategoria = 0, int radioBusqueda = 40, string id_proveedor = null, string nombreComercio = null, string id_especialidad = null);
}
