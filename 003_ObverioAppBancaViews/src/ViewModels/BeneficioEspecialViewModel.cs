using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels
{
    /// <summary>
    /// Detail page for one special benefit, which it receives through Shell navigation parameters.
    /// </summary>
    public class BeneficioEspecialViewModel : ViewModelBase, IQueryAttributable
    {
        //aquí se guarda el BeneficioEspecial recibido
        private BeneficioEspecial _beneficioEspecial;
        private bool _hasUrl;

        public BeneficioEspecial BeneficioEspecial
        {
            get { return _beneficioEspecial; }
            set { SetProperty(ref _beneficioEspecial, value); }
        }

        public bool HasUrl
        {
            get { return _hasUrl; }
            set { SetProperty(ref _hasUrl, value); }
        }

        public BeneficioEspecialViewModel(IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService) : base(dialogService, navigationService, settingsService)
        {
            AbrirEnlaceCommand = new AsyncRelayCommand<string>(AbrirEnlaceAsync);
            OpenTerminosCondicionesCommand = new AsyncRelayCommand(AbrirTerminosCondicionesAsync);
        }

        /// <summary>
        /// Se encarga de abrir la pagina de Terminos o otra pagina siempre y cuando tenga Url de lo contrario no hará nada.
        /// </summary>
        /// <returns></returns>
        private async Task AbrirTerminosCondicionesAsync()
        {
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                // Does nothing when there is no Url.
                if (string.IsNullOrEmpty(BeneficioEspecial.Url))
                {
                    return;
                }

                // The Url is escaped so '&' or '?' inside it stay part of the query value.
                await Shell.Current.GoToAsync("WebViewPage?url=" + Uri.EscapeDataString(BeneficioEspecial.Url));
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
                // Both commands open links inside the app's WebViewPage, not the external browser.
                // The escaped url is used as the query value.
                await Shell.Current.GoToAsync("WebViewPage?url=" + Uri.EscapeDataString(url ?? string.Empty));
            });
        }

        /// <summary>
        /// Guarda la información recibida en el parametro keyValue BeneficioEspecial
        /// </summary>
        /// <param name="query"></param>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // The indexer throws when the "BeneficioEspecial" key is missing. A value of another
            // type becomes null and leaves HasUrl false.
            BeneficioEspecial = query["BeneficioEspecial"] as BeneficioEspecial;
            HasUrl = !string.IsNullOrEmpty(BeneficioEspecial?.Url);
        }

        public ICommand AbrirEnlaceCommand { get; }
        public ICommand OpenTerminosCondicionesCommand { get; }
    }
}
