/*
 * Lets the user pick a service provider and one of its products before paying. RefreshAsync loads
 * the catalogue into _allServicios, with each provider's products sorted by amount. Servicios
 * shows a filtered copy that Buscar rebuilds whenever Busqueda changes. Selection runs as a chain
 * of setters: SelectedServicio hands off to LastSelectedServicio, which either takes the only
 * product or opens the product popup. SelectedProducto then closes the popup and navigates to
 * PagoServicioPage. CuentaAhorro and CuentasAhorro come in through ApplyQueryAttributes and are
 * forwarded unchanged in the navigation parameters.
 */
using System;
using System.Collections.Generic;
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
    public class ServicioProveedorViewModel : ViewModelBase, IQueryAttributable
    {
        public ServicioProveedorViewModel(
            IPopupNavigation popupNavigation,
            IDialogService dialogService, 
            INavigationService navigationService, 
            ISettingsService settingsService,
            IPagoServiciosService pagoServiciosService) : 
            base(dialogService, navigationService, settingsService)
        {
            _pagoServiciosService = pagoServiciosService;

            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            ClosePoupCommand = new AsyncRelayCommand(ClosePoup);

            this.popupNavigation = popupNavigation;

        }
        /// <summary>
        /// Removes the topmost popup from the Mopups stack, such as the error page pushed by
        /// RefreshAsync.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync();
        }

        private List<Servicio> _servicios;
        public List<Servicio> Servicios
        {
            get => _servicios;
            set => SetProperty(ref _servicios, value);
        }

        private string _busqueda;
        public string Busqueda
        {
            get => _busqueda;
            // Every assignment re-filters the list at once through Buscar, whose returned task is
            // not awaited here.
            set
            {
                SetProperty(ref _busqueda, value);
                Buscar();
            }
        }

        private bool _isPopupOpen;
        public bool IsPopupOpen
        {
            get => _isPopupOpen;
            set => SetProperty(ref _isPopupOpen, value);
        }


        private Servicio _selectedServicio;
        public Servicio SelectedServicio
        {
            get => _selectedServicio;
            set
            {
                SetProperty(ref _selectedServicio, value);
                // Acts as a one-shot trigger: a non-null value is passed on to
                // LastSelectedServicio and the property is cleared again, so the list keeps no
                // lasting selection and tapping the same provider twice still fires. Assigning
                // null re-enters this setter but stops at this check.
                if (value != null)
                {
                    LastSelectedServicio = value;
                    SelectedServicio = null;
                }
            }
        }


        private Servicio _lastSelectedServicio;
        public Servicio LastSelectedServicio
        {
            get => _lastSelectedServicio;
            set
            {
                SetProperty(ref _lastSelectedServicio, value);
                if (value != null)
                {
                    // A provider with exactly one product skips the popup; with zero or several
                    // products the popup opens. Productos must not be null here.
                    if(value.Productos.Count == 1)
                    {
                        SelectedProducto = value.Productos.FirstOrDefault();
                    }
                    else
                    {
                        IsPopupOpen = true;
                    }
                }
                    
            }
        }


        private Producto _selectedProducto;
        public Producto SelectedProducto
        {
            get => _selectedProducto;
            set
            {
                SetProperty(ref _selectedProducto, value);
                // Same one-shot pattern as SelectedServicio: the popup closes, payment navigation
                // starts without being awaited, and the property is reset so the same product can
                // be chosen again.
                if (value != null)
                {
                    IsPopupOpen = false;
                    OpenPagoServicioAsync(value);
                    SelectedProducto = null;
                }
            }
        }


        /// <summary>
        /// Full catalogue from the last successful refresh. Buscar always filters from this list
        /// rather than from Servicios, so both narrowing and widening a search work.
        /// </summary>
        private List<Servicio> _allServicios;

        DateTime? _lastType = null;

        private CuentaAhorro _cuentaAhorro;
        public CuentaAhorro CuentaAhorro
        {
            get => _cuentaAhorro;
            set => SetProperty(ref _cuentaAhorro, value);
        }

        private List<CuentaAhorro> _cuentasAhorro;
        public List<CuentaAhorro> CuentasAhorro
        {
            get => _cuentasAhorro;
            set => SetProperty(ref _cuentasAhorro, value);
        }

        public ICommand RefreshCommand { get; }
        public ICommand ClosePoupCommand
        {
            get;
        }

        private readonly IPagoServiciosService _pagoServiciosService;
        
        private IPopupNavigation popupNavigation;
        

        private async Task RefreshAsync()
        {
            if (IsBusy)
                return;

            await IsBusyFor(async () =>
            {
                try
                {
                    _allServicios = await _pagoServiciosService.GetServicios();

                    if (_allServicios.Count > 0)
                    {
                        // Rebuilds each provider by copying only Id, Nombre and IdProveedor, with
                        // Productos ordered by ascending Monto. For amounts 50, 10 and 20, the
                        // product list becomes 10, 20, 50.
                        var nw_allServicios = _allServicios.Select(x => new Servicio
                        {
                            Id = x.Id,
                            Nombre = x.Nombre,
                            IdProveedor = x.IdProveedor,
                            Productos = x.Productos.OrderBy(y => y.Monto).ToList()
                        }).ToList();
                        _allServicios = nw_allServicios;
                    }
                    Servicios = new List<Servicio>(_allServicios);
                }
                catch(Exception e)
                {

                    // IndexOf returns 0 for a match at the very start and -1 for none. Only a
                    // message containing the gateway name after its first character gets the
                    // dashed variant of the text.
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

        private async Task OpenPagoServicioAsync(Producto producto)
        {
            if (IsBusy)
                return;

            await IsBusyFor(async () =>
            {
                Busqueda = "";
                IsPopupOpen = false;
                // The service id and name come from LastSelectedServicio, which must still be set.
                // The product fields and the charge amount come from the chosen product.
                var pagoServicio = new PagoServicio
                {
                    IdServicio = LastSelectedServicio.Id,
                    Servicio = LastSelectedServicio.Nombre,
                    IdProducto = producto.Id,
                    Producto = producto.Nombre,
                    ComisionProveedor = producto.ComisionProveedor,
                    TipoFront = producto.IdTipoFront,
                    TipoReferencia = producto.TipoReferencia,
                    MontoCobro = producto.Monto,
                };

                // FrecuenteEnabled is true on this path, whereas ServiciosRecurrentesViewModel
                // sends false.
                var param = new Dictionary<string, object>
                {
                    { "PagoServicio", pagoServicio },
                    { "CuentaAhorro", CuentaAhorro },
                    { "CuentasAhorro", CuentasAhorro },
                    { "FrecuenteEnabled", true }

                };

                await Shell.Current.GoToAsync("PagoServicioPage", param);
            });

        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // The keys match those sent by ServiciosRecurrentesViewModel.OpenProveedoresAsync. A
            // missing key makes the indexer throw KeyNotFoundException, and a value of another
            // type becomes null through the as cast.
            CuentaAhorro = query["CuentaAhorro"] as CuentaAhorro;
            CuentasAhorro = query["CuentasAhorro"] as List<CuentaAhorro>;
        }

        

        private async Task Buscar()
        {
            // While IsBusy is true, the search text still changes, but the list is not re-filtered
            // until a later edit.
            if (IsBusy)
                return;

            _lastType = DateTime.Now;

            var now = _lastType;

            var before = _lastType;
            var beforeTime = now;

            if (now == beforeTime)
            {
                if (!string.IsNullOrWhiteSpace(Busqueda))
                {
                    // Matching is a trimmed, lower-cased substring test, so a search of " Agua "
                    // finds a provider named "Servicio de agua". Empty or whitespace-only text
                    // counts as no search and restores the full catalogue.
                    Servicios = new List<Servicio>(_allServicios.Where(x => x.Nombre.Trim().ToLower().Contains(Busqueda.Trim().ToLower())));
                }
                else
                {
                    Servicios = new List<Servicio>(_allServicios);
                }
            }
        }

        private async Task ClosePoup()
        {
            IsPopupOpen = false;
        }

    }
}
