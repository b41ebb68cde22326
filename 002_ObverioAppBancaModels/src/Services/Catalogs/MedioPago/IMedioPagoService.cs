/*
 * Fetches payment methods; the Entities. prefix is needed because inside this namespace, MedioPago
 * alone names the namespace.
 */
using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Models.Services.Catalogs.MedioPago;

public interface IMedioPagoService
{
    Task<List<Entities.MedioPago>> GetAsync();
}
