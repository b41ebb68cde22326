/*
 * Contract for blocking or unblocking a card through a single request and response pair.
 */
using Obverio.App.Banca.Models.Entities.Tarjeta;

namespace Obverio.App.Banca.Models.Services.Tarjeta;

public interface ITarjetaService
{
    Task<BloqueoDesbloqueoTarjetaResponse> PostBloqueoDesbloqueoTarjetaServicio(BloqueoDesbloqueoTarjetaRequest bloqueoDesbloqueoTarjetaRequest);
}
