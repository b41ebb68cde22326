/*
 * Lists the payment means for one savings account. Shell navigation passes the account in through
 * the CuentaAhorro query property, Refresh loads that account's entries from ISpeiService into
 * MediosPago, and CopyCommand puts a chosen entry's Numero on the clipboard and shows a short
 * toast. Load failures show a popup instead of reaching the caller.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Models.Entities;
using Mopups.Interfaces;
using Obverio.App.Banca.Models.Services.Spei;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Views.PopUps;


namespace Obverio.App.Banca.Views.ViewModels
{
    /// <summary>
    /// Shell sets CuentaAhorro from the navigation query parameter of the same name, and Refresh
    /// needs it to be set.
    /// </summary>
    [QueryProperty(nameof(CuentaAhorro), nameof(CuentaAhorro))]
    public class RecibirViewModel : ViewModelBase
    {
        #region Attributes
        private readonly ISpeiService _speiService;
        private IPopupNavigation popupNavigation;
        private CuentaAhorro _cuentaAhorro;
        private ObservableCollection<MedioPago> _mediosPago;
        private MedioPago _medioPagoSeleccionado;
        private bool _hasMediosPago;

        #endregion Attributes

        #region Properties
        public CuentaAhorro CuentaAhorro
        {
            get => _cuentaAhorro;
            set => SetProperty(ref _cuentaAhorro, value);
        }

        public ObservableCollection<MedioPago> MediosPago
        {
            get => _mediosPago;
            set => SetProperty(ref _mediosPago, value);
        }

        public MedioPago MedioPagoSeleccionado
        {
            get => _medioPagoSeleccionado;
            set => SetProperty(ref _medioPagoSeleccionado, value);
        }

        public bool HasMediosPago
        {
            set => SetProperty(ref _hasMediosPago, value);
            get => _hasMediosPago;
        }
        #endregion Properties

        #region Commands
        public ICommand RefreshCommand { get; set; }

        public ICommand CopyCommand { get; set; }
        #endregion Commands

        #region Constructors
        public RecibirViewModel(IPopupNavigation popupNavigation, IDialogService dialogService,
            INavigationService navigationService, ISettingsService settingsService, ISpeiService speiService) : base(dialogService, navigationService, settingsService)
        {
            _speiService = speiService;
            RefreshCommand = new AsyncRelayCommand(Refresh);
            CopyCommand = new AsyncRelayCommand<MedioPago>(Copy);
            this.popupNavigation = popupNavigation;
        }
        #endregion Constructors

        #region Methods
        public async Task closePopUps()
        {
            // Closes whichever popup is on top of the popup stack.
            await popupNavigation.PopAsync();
        }
        public async Task Refresh()
        {
            if (IsBusy) return;
            // The list and the selection are reset before the busy work starts, so old entries
            // disappear even if the load then fails.
            MediosPago = new();
            MedioPagoSeleccionado = null;
            await IsBusyFor(async () =>
            {
                try
                {
                    // If CuentaAhorro was never set, this access throws inside the try and ends in
                    // the error popup.
                    var medios = await _speiService.RecibirGetAsync(CuentaAhorro.IdCuentaAhorro);

                    // A null result leaves the list empty and HasMediosPago false.
                    medios?.ForEach(x => MediosPago.Add(x));
                    HasMediosPago = MediosPago.Any();
                }
                catch (Exception ex)
                {
                    // IndexOf returns -1 when the text is absent, so only a message that contains
                    // the gateway name after its first character takes this branch. Both branches
                    // show a popup, and the two texts differ only in the dashes around them.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-Ocurrió un error al obtener la información-"));
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"Ocurrió un error al obtener la información"));
                    }
                }

            });
        }

        private async Task Copy(MedioPago param)
        {
            if (IsBusy) return;
            // Taps made while busy, or without an item, are ignored.
            if (param == null) return;
            await Clipboard.Default.SetTextAsync(param.Numero);

            Toast.Make("Número de medio de pago copiado.", duration: CommunityToolkit.Maui.Core.ToastDuration.Short).Show();
        }
        #endregion Methods
    }
}
