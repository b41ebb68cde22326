/*
 * Loads the signed-in user's notifications through NotificationsCommand: the service is queried
 * with SettingsService.IdUser, the result replaces Notifications as a new collection, and
 * HasNotificaciones is recomputed from it.
 */
using Obverio.App.Banca.Models.Entities.Notificaciones;
using Obverio.App.Banca.Models.Services.Notificaciones;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class NotificacionViewModel : ViewModelBase
    {
        #region Attributes
        private ObservableCollection<Notificacion> notifications;
        private bool _hasNotificaciones;
        private readonly INotificacionesService _notificacionesService;
        #endregion Attributes

        #region Properties
        public ObservableCollection<Notificacion> Notifications
        {
            get => notifications;
            set => SetProperty(ref notifications, value);
        }

        public bool HasNotificaciones
        {
            get => _hasNotificaciones;
            set => SetProperty(ref _hasNotificaciones, value);
        }
        #endregion Properties

        #region Commands
        public ICommand NotificationsCommand { get; }
        #endregion Commands

        #region Constructors
        public NotificacionViewModel(
                IDialogService dialogService,
                INavigationService navigationService,
                ISettingsService settingsService,
                INotificacionesService notificacionesService) : base(dialogService, navigationService, settingsService)
        {
            _notificacionesService = notificacionesService;
            NotificationsCommand = new AsyncRelayCommand(NotificacionsAsync);
        }
        #endregion Constructors

        #region Methods
        private async Task NotificacionsAsync()
        {
            // A call made while IsBusy is set returns at once, so overlapping runs are dropped.
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                var result = await _notificacionesService.GetNotificacionesAsync(SettingsService.IdUser);
                // A null result becomes an empty collection, so Notifications is never null after
                // a run and the Any check below cannot hit null. A fresh collection is assigned
                // each time rather than the old one being refilled.
                Notifications = result == null ? new() : new(result);
                // True only when at least one notification came back; an empty or null result
                // gives false.
                HasNotificaciones = Notifications.Any();

            });
        }
        #endregion Methods
    }
}
