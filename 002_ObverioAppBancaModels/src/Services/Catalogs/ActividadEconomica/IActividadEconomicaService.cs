/*
 * Paged, searchable economic-activity catalog taking a page number, a page size and search text.
 */
using Obverio.App.Banca.Models.Entities.Catalogs;

namespace Obverio.App.Banca.Models.Services.Catalogs.ActividadEconomica;

public interface IActividadEconomicaService
{
    Task<List<ActividadEconomicaResponse>> GetAsync(int pagina, int registros, string busqueda);
}
