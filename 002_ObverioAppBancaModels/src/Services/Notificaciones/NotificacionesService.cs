/*
 * Retrieves the notification list for a given user id by GET from the notifications API, using the
 * stored token. A null reply is replaced by an empty list, so callers get a list object unless the
 * request provider throws.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Obverio.App.Banca.Models.Entities.Notificaciones;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Services.Notificaciones;

public class NotificacionesService : INotificacionesService
{
    private readonly IRequestProvider _requestProvider;
    private readonly ISettingsService _settingsService;

    private const string ApiUrlBase = "api/v1/notificacion";

    public NotificacionesService (IRequestProvider requestProvider, ISettingsService settingsService)
    {
        _requestProvider = requestProvider;
        _settingsService = settingsService;
    }

    public async Task<List<Notificacion>> GetNotificacionesAsync(long idClient)
    {

        // The id comes from the argument, not from _settingsService.IdUser, so the caller decides
        // whose notifications are read.
        var uri = UriHelper.CombineUri (_settingsService.DefaultEndpoint, $"{ApiUrlBase}/notificaciones?idUsuario={idClient}");

        var notificaciones = await _requestProvider.GetAsync<List<Notificacion>>(uri, _settingsService.Token).ConfigureAwait(false);

        if (notificaciones != null)
        {
            return notificaciones;
        }

        return new List<Notificacion>();
    }

}
