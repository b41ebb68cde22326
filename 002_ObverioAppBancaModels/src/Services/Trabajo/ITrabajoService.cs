/*
 * Contract for the work data and its HR documents by category id.
 */
using Obverio.App.Banca.Models.Entities.Trabajo;

namespace Obverio.App.Banca.Models.Services.Trabajo;

public interface ITrabajoService
{
    Task<TrabajoResponse> GetAsync();
    Task<List<DocumentoRh>> GetDocumentosRh(long idCategoriaRh);
}
