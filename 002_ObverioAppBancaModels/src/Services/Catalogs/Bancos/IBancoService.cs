/*
 * Fetches the bank catalog as one list.
 */
using Obverio.App.Banca.Models.Entities.Catalogs;

namespace Obverio.App.Banca.Models.Services.Catalogs.Bancos;

public interface IBancoService
{
    Task<List<BancoResponse>> GetAsync();
}
