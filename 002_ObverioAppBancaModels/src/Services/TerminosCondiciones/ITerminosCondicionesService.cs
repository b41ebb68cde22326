/*
 * Contract for loading the terms and conditions model.
 */
using Obverio.App.Banca.Models.Entities.TerminosCondiciones;

namespace Obverio.App.Banca.Models.Services.TerminosCondiciones;

public interface ITerminosCondicionesService
{
    Task<TerminosModel> GetAsync();
}
