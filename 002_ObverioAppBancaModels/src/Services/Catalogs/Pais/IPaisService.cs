/*
 * Three full-list catalog fetches: countries, country-nationality pairs and federal states.
 */
using Obverio.App.Banca.Models.Entities.Catalogs;

namespace Obverio.App.Banca.Models.Services.Catalogs.Pais;

public interface IPaisService
{
    Task<List<PaisResponse>> PaisGetAsync();
    Task<List<PaisNacionalidadResponse>> PaisNacionalidadGetAsync();
    Task<List<EntidadFederativaResponse>> EntidadFederativaGetAsync();
}
