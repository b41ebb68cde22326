/*
 * Holds the notification shown on a detail page, taking it from the navigation query parameters
 * and exposing it through a property that raises change notification.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Obverio.App.Banca.Models.Entities.Notificaciones;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Microsoft.Maui.Controls;

namespace Obverio.App.Banca.Views.ViewModels;

public class NotificacionDetalleViewModel : ViewModelBase, IQueryAttributable
{
    Notificacion notification;

    public NotificacionDetalleViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService) : base(dialogService, navigationService, settingsService)
    {
    }

    public Notificacion Notification
    {
        get => notification;
        set => SetProperty(ref notification, value);
    }

   

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The key must be "Notification"; if it is missing the dictionary indexer throws, and a
        // value of another type becomes null through as.
        Notification = query[nameof(Notification)] as Notificacion;
    }
}
