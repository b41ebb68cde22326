/*
 * Shows one Asistencia received through Shell navigation and offers two link actions.
 * ApplyQueryAttributes has to run first: it reads the object under the "Asistencia" key and sets
 * HasUrl. The terms command then reads Url from that same object and opens it in the app's
 * WebViewPage. The link command hands whatever url it is given to the platform launcher. Both
 * commands return at once while IsBusy is set and do their work inside IsBusyFor.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class AsistenciaViewModel : ViewModelBase, IQueryAttributable
    {
        private Asistencia _asistencia;
        /// <summary>
        /// True only when the received Asistencia is non-null and has a non-empty Url; recomputed
        /// on every ApplyQueryAttributes call.
        /// </summary>
        private bool _hasUrl;

        public Asistencia Asistencia
        {
            get { return _asistencia; }
            set { SetProperty(ref _asistencia, value); }
        }

        public bool HasUrl
        {
            get { return _hasUrl; }
            set { SetProperty(ref _hasUrl, value); }
        }

        public AsistenciaViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService) : base(dialogService, navigationService, settingsService)
        {
            AbrirEnlaceCommand = new AsyncRelayCommand<string>(AbrirEnlaceAsync);
            OpenTerminosCondicionesCommand = new AsyncRelayCommand(AbrirTerminosCondicionesAsync);
        }

        /// <summary>
        /// Nos llevara a la pagina web de la asistencia si tiene Url de lo contrario no hará nada
        /// </summary>
        /// <returns></returns>
        private async Task AbrirTerminosCondicionesAsync()
        {
            // A tap that arrives while another operation is running returns without doing
            // anything.
            if (IsBusy)
            {
                return;
            }
            await IsBusyFor(async () =>
            {
                if (string.IsNullOrEmpty(Asistencia.Url))
                {
                    return;
                }

                // The Url is escaped, so characters such as '&' or '?' inside it stay part of the
                // query value.
                await Shell.Current.GoToAsync("WebViewPage?url=" + Uri.EscapeDataString(Asistencia.Url));
            });
        }

        private async Task AbrirEnlaceAsync(string url)
        {
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                // Unlike the terms command, this opens the url outside the app through the
                // platform launcher rather than in WebViewPage.
                await Launcher.OpenAsync(url);
            });
        }

        /// <summary>
        /// Obtiene la asistencia al ser recibida
        /// </summary>
        /// <param name="query"></param>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // The indexer expects the "Asistencia" key to be present and throws
            // KeyNotFoundException otherwise; the as cast leaves Asistencia null when the value
            // has another type, and HasUrl then comes out false.
            Asistencia = query["Asistencia"] as Asistencia;
            HasUrl = !string.IsNullOrEmpty(Asistencia?.Url);
        }

        public ICommand AbrirEnlaceCommand { get; }
        public ICommand OpenTerminosCondicionesCommand { get; }
    }
}
