/*
 * Fetches the notifications for one client id.
 */
using Obverio.App.Banca.Models.Entities.Notificaciones;

namespace Obverio.App.Banca.Models.Services.Notificaciones;

public interface INotificacionesService
{
    Task<List<Notificacion>> GetNotificacionesAsync(long idClient);
}
