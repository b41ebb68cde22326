/*
 * Shows one loan's details, received as the Prestamo query parameter through Shell navigation; its
 * refresh command loads nothing.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Credito;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Microsoft.Maui.Controls;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Mopups.Interfaces;

namespace Obverio.App.Banca.Views.ViewModels.Prestamo
{
    /// <summary>
    /// Shell assigns the navigation query value named Prestamo to the Prestamo property, which
    /// raises change notification through SetProperty.
    /// </summary>
    [QueryProperty(nameof(Prestamo), nameof(Prestamo))]
    public class DetallePrestamoViewModel: ViewModelBase
    {
        private Obverio.App.Banca.Models.Entities.Credito.PrestamoDetalle _prestamo;
        public Obverio.App.Banca.Models.Entities.Credito.PrestamoDetalle Prestamo
        {
            get => _prestamo;
            set => SetProperty(ref _prestamo, value);
        }

        public ICommand RefreshCommand { get; }

        public DetallePrestamoViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService) : base(dialogService, navigationService, settingsService)
        {
            RefreshCommand = new AsyncRelayCommand(Refresh);
        }

        /// <summary>
        /// Returns at once while busy; otherwise it only awaits a 1 ms delay and leaves Prestamo
        /// unchanged.
        /// </summary>
        private async Task Refresh()
        {
            if (IsBusy) return;
            await Task.Delay(1);
        }
    }
}
