/*
 * Shows the saved recurring payments of one savings account and starts a payment from one of them,
 * or opens the provider catalogue to pay something new. CuentaAhorro and CuentasAhorro arrive as
 * Shell query properties. RefreshAsync loads the account's recurring services into Servicios, and
 * HasServiciosRecurrentes tells the view whether any exist. Choosing an entry follows the same
 * setter chain as ServicioProveedorViewModel, except that the chosen item is a Paquetes whose
 * fields already hold all the service and product data copied into PagoServicio.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.PagoServicios;
using Obverio.App.Banca.Models.Services.PagoServicios;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.Controls;
using Mopups.Interfaces;
using Mopups.Pages;

namespace Obverio.App.Banca.Views.ViewModels.PagoServicios
{
    /// <summary>
    /// Shell assigns the values passed under the keys account and accounts to these properties
    /// during navigation, which is how CuentaAhorro is set before RefreshAsync needs it.
    /// </summary>
    [QueryProperty(nameof(CuentaAhorro), "account")]
    [QueryProperty(nameof(CuentasAhorro), "accounts")]
    public class ServiciosRecurrentesViewModel : ViewModelBase
    {
        public ServiciosRecurrentesViewModel(
            IPopupNavigation popupNavigation,
            IDialogService dialogService,
            INavigationService navigationService,
            ISettingsService settingsService,
            IPagoServiciosService pagoServiciosService) :
            base(dialogService, navigationService, settingsService)
        {
            _pagoServiciosService = pagoServiciosService;
            
            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            ProveedoresCommand = new AsyncRelayCommand(OpenProveedoresAsync);
            ClosePoupCommand = new AsyncRelayCommand(ClosePoup);


            this.popupNavigation = popupNavigation;
        }

        /// <summary>
        /// Pops the topmost Mopups popup, such as the error page pushed by RefreshAsync.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync();
        }

        private ObservableCollection<ServicioRecurrente> _servicios;
        public ObservableCollection<ServicioRecurrente> Servicios
        {
            get => _servicios;
            set => SetProperty(ref _servicios, value);
        }

        private ServicioRecurrente _selectedServicio;
        public ServicioRecurrente SelectedServicio
        {
            get => _selectedServicio;
            set
            {
                SetProperty(ref _selectedServicio, value);
                // One-shot trigger: the value moves to LastSelectedServicio and the property
                // returns to null. That assignment re-enters this setter only to stop at this
                // check, so the same entry can be tapped again.
                if (value != null)
                {
                    LastSelectedServicio = value;
                    SelectedServicio = null;
                }
            }
        }

        private CuentaAhorro _cuentaAhorro;
        public CuentaAhorro CuentaAhorro
        {
            get => _cuentaAhorro;
            set => SetProperty(ref _cuentaAhorro, value);
        }

        private ServicioRecurrente _lastSelectedServicio;
        public ServicioRecurrente LastSelectedServicio
        {
            get => _lastSelectedServicio;
            set
            {
                SetProperty(ref _lastSelectedServicio, value);
                if (value != null)
                {
                    // Exactly one package goes straight to payment; none or several open the
                    // package popup. Paquetes must not be null here.
                    if (value.Paquetes.Count == 1)
                    {
                        SelectedProducto = value.Paquetes.FirstOrDefault();
                    }
                    else
                    {
                        IsPopupOpen = true;
                    }
                }
            }
        }

        private Paquetes _selectedProducto;
        public Paquetes SelectedProducto
        {
            get => _selectedProducto;
            set
            {
                SetProperty(ref _selectedProducto, value);
                // Closes the popup, starts navigation without awaiting it, and clears the property
                // so the same package can be picked again.
                if (value != null)
                {
                    IsPopupOpen = false;
                    OpenPagoServicioAsync(value);
                    SelectedProducto = null;
                }
            }
        }

        private List<CuentaAhorro> _cuentasAhorro;
        public List<CuentaAhorro> CuentasAhorro
        {
            get => _cuentasAhorro;
            set => SetProperty(ref _cuentasAhorro, value);
        }

        private bool _hasServiciosRecurrentes;
        public bool HasServiciosRecurrentes
        {
            get => _hasServiciosRecurrentes;
            set => SetProperty(ref _hasServiciosRecurrentes, value);
        }

        private string _noTarjeta;
        public string NoTarjeta
        {
            get => _noTarjeta;
            set => SetProperty(ref _noTarjeta, value);
        }

        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }

        public ICommand RefreshCommand { get; }
        public ICommand ProveedoresCommand { get; }
        public ICommand ClosePoupCommand
        {
            get;
        }

        private readonly IPagoServiciosService _pagoServiciosService;
        
        private IPopupNavigation popupNavigation;

        private async Task OpenProveedoresAsync()
        {
            if (IsBusy)
                return;

            await IsBusyFor(async () =>
            {
                // These keys are the ones ServicioProveedorViewModel.ApplyQueryAttributes reads
                // with the indexer, so both must be present even when their values are null.
                var param = new Dictionary<string, object>
                {
                    { "CuentaAhorro", CuentaAhorro },
                    { "CuentasAhorro", CuentasAhorro },
                };
                // The false argument turns off the navigation animation. The provider path through
                // ServicioProveedorViewModel ends on the same PagoServicioPage.
                await Shell.Current.GoToAsync("ServicioProveedorPage", false, param);
                
            });
        }

        private async Task RefreshAsync()
        {
            if (IsBusy)
                return;

            await IsBusyFor(async () =>
            {
                try
                {
                    // CuentaAhorro must be set. If it is null, the dereference throws inside the
                    // try and the user sees the error popup instead of a list.
                    var servicios = await _pagoServiciosService.GetServiciosRecurrentes(CuentaAhorro.IdCuentaAhorro);
                    Servicios = new ObservableCollection<ServicioRecurrente>(servicios);

                    // Recomputed on each successful refresh; after a failure, both Servicios and
                    // this flag keep their previous values.
                    HasServiciosRecurrentes = Servicios.Any();
                }
                catch(Exception e)
                {
                    // IndexOf is 0 for a match at the start and -1 for none. Only a gateway name
                    // found after the first character selects the dashed message.
                    if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", $"-Ocurrió un error al obtener la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"), true);
                    }
                }
            });
        }

        private async Task OpenPagoServicioAsync(Paquetes servicio)
        {
            if (IsBusy)
                return;

            await IsBusyFor(async () =>
            {
                // Unlike the provider path, every field, including MontoComision, is copied from
                // the package itself rather than combined from a service and a product.
                var pagoServicio = new PagoServicio
                {
                    IdServicio = servicio.IdServicio,
                    Servicio = servicio.Servicio,
                    IdProducto = servicio.IdProducto,
                    Producto = servicio.Producto,
                    ComisionProveedor = servicio.ComisionProveedor,
                    TipoFront =  servicio.TipoFront,
                    TipoReferencia = servicio.TipoReferencia,
                    MontoComision = servicio.MontoComision,
                    MontoCobro = servicio.MontoCobro,
                };
                // FrecuenteEnabled is false here and true from ServicioProveedorViewModel. The
                // account values are forwarded exactly as received.
                var param = new Dictionary<string, object>
                {
                    { "PagoServicio", pagoServicio },
                    { "CuentaAhorro", CuentaAhorro },
                    { "CuentasAhorro", CuentasAhorro },
                    { "FrecuenteEnabled", false }

                };

                await Shell.Current.GoToAsync("PagoServicioPage", param);
            });

        }

        private async Task ClosePoup()
        {
            // Only clears the flag bound to the package popup; LastSelectedServicio keeps the last
            // choice.
            IsPopupOpen = false;
        }

    }
}
