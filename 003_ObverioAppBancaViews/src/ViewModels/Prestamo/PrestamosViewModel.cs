/*
 * Runs a loan request screen. It loads the user's loan agreements and saved CLABE accounts, lets
 * the user step the amount and request a quote, and passes a loan summary to the transaction
 * summary page. RefreshInfoCommand (LoadInfo) fills Convenios, Convenio and Cuentas, and the other
 * commands rely on them. SolicitarCommand checks the agreement and term, then opens the loan
 * popup, and ClabeCommand moves from that popup to the summary. In-view popups open and close
 * through boolean properties. Message popups are pushed on the Mopups stack. Each async command
 * returns at once while IsBusy is already set.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Credito;
using Obverio.App.Banca.Models.Services.Credito;
using Obverio.App.Banca.Models.Services.Inicio;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Mopups.Interfaces;
using Mopups.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels.Prestamo
{
    /// <summary>
    /// Inherits IsBusy, IsBusyFor and SettingsService from ViewModelBase; every public property
    /// raises change notification by name on each set, even when the value is unchanged.
    /// </summary>
    public class PrestamosViewModel : ViewModelBase
    {
        /// <summary>
        /// Requested amount; LoadInfo resets it to 0 and the increment and decrement commands move
        /// it in steps of the agreement's MultiploSolicitud.
        /// </summary>
        private int _cantidad;
        private string _plazoPrestamo;
        private string _newClabe;
        private string _newAlias;
        private ClabeInterbancaria _selectedClabe;

        private List<ClabeInterbancaria> _cuentas;   
        private List<Convenio> _convenios;
        private Convenio _convenio;
        private Plazo _plazo;
        private Calculadora _calculadora;

        /// <summary>
        /// These three flags back the popup visibility properties the view binds to; they are
        /// separate from the Mopups stack held in popupNavigation.
        /// </summary>
        private bool isPrestamoPopupOpen;
        private bool isAddClabePopupOpen;
        private bool isPlazosPopupOpen;

        private readonly ICreditoService _creditoService;
        /// <summary>
        /// Stack used for the one-button message popups; closePopUps pops its top page.
        /// </summary>
        private IPopupNavigation popupNavigation;


        public int Cantidad
        {
            get => _cantidad;
            set
            {
                _cantidad = value;
                OnPropertyChanged(nameof(Cantidad));
            }
        }

        public string PlazoPrestamo
        {
            get => _plazoPrestamo;
            set
            {
                _plazoPrestamo = value;
                OnPropertyChanged(nameof(PlazoPrestamo));
            }
        }

        public List<ClabeInterbancaria> Cuentas
        {
            get => _cuentas;
            set
            {
                _cuentas = value;
                OnPropertyChanged(nameof(Cuentas));
            }
        }

        public bool IsPrestamoPopupOpen
        {
            get => isPrestamoPopupOpen;
            set
            {
                isPrestamoPopupOpen = value;
                OnPropertyChanged(nameof(IsPrestamoPopupOpen));

            }
        }
        public bool IsAddClabePopupOpen
        {
            get => isAddClabePopupOpen;
            set
            {
                isAddClabePopupOpen = value;
                OnPropertyChanged(nameof(IsAddClabePopupOpen));
            }
        }
        public bool IsPlazosPopupOpen
        {
            get => isPlazosPopupOpen;
            set
            {
                isPlazosPopupOpen = value;
                OnPropertyChanged(nameof(IsPlazosPopupOpen));
            }
        }
        public List<Convenio> Convenios
        {
            get => _convenios;
            set
            {
                _convenios = value;
                OnPropertyChanged(nameof(Convenios));
            }
        }

        /// <summary>
        /// Selected agreement; choosing it drives which terms and step size apply.
        /// </summary>
        public Convenio Convenio
        {
            get => _convenio;
            set
            {
                // Only a different instance clears the chosen term, so reassigning the same
                // agreement keeps Plazo.
                if (!ReferenceEquals(_convenio, value))
                {
                    Plazo = null;
                }
                _convenio = value;
                OnPropertyChanged(nameof(Convenio));
                if (value != null)
                {
                    // The quote request is started without being awaited; its result lands in
                    // Calculadora later, and its own IsBusy check can make it return without doing
                    // anything.
                    var c = CalculadoraAsync();                   
                }
            }
        }

        /// <summary>
        /// Selected term; supplies the Minimo and Maximo bounds and the two ids sent to the quote
        /// service.
        /// </summary>
        public Plazo Plazo
        {
            get => _plazo;
            set
            {
                _plazo = value;
                OnPropertyChanged(nameof(Plazo));
            }
        }

        /// <summary>
        /// Last quote received; a null reply from the service leaves the previous value in place.
        /// </summary>
        public Calculadora Calculadora   
        {
            get => _calculadora;
            set
            {
                _calculadora = value;
                OnPropertyChanged(nameof(Calculadora));
            }
        }

        public string NewClabe
        {
            get => _newClabe;
            set
            {
                _newClabe = value;
                OnPropertyChanged(nameof(NewClabe));
            }
        }

        public string NewAlias
        {
            get => _newAlias;
            set
            {
                _newAlias = value;
                OnPropertyChanged(nameof(NewAlias));
            }
        }

        public ClabeInterbancaria SelectedClabe
        {
            get => _selectedClabe;
            set
            {
                _selectedClabe = value;               
                OnPropertyChanged(nameof(SelectedClabe));
            }
        }

        public ICommand IncrementarCommand { get; }
        public ICommand DisminuirCommand { get; }
        public ICommand SolicitarCommand { get; }
        public ICommand CloseClabesPopUpCommand { get; }
        public ICommand OpenAddClabesPopUpCommand { get; }
        public ICommand CloseAddClabesPopUpCommand { get; }
        public ICommand ClabeCommand { get; }
        public ICommand RefreshInfoCommand { get; }
        public ICommand ShowPlazosCommand { get; }
        public ICommand CalculadoraCommand { get; }
        public ICommand AddClabeCommand { get; }


        /// <summary>
        /// Incrementar and Disminuir are wrapped in the synchronous Command because they are async
        /// void; the rest use AsyncRelayCommand so their tasks are awaited.
        /// </summary>
        public PrestamosViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, 
                                        ICreditoService creditoService)
            : base(dialogService, navigationService, settingsService)
        {
            _creditoService = creditoService;
            // Placeholder shown until a term is chosen.
            PlazoPrestamo = "Seleccione un plazo...";
            IncrementarCommand = new Command(Incrementar);
            DisminuirCommand = new Command(Disminuir);

            SolicitarCommand = new AsyncRelayCommand(SolicitarAsync);
            CloseClabesPopUpCommand = new AsyncRelayCommand(CloseClabeAsync);
            OpenAddClabesPopUpCommand = new AsyncRelayCommand(OpenAddClabesAsync);
            ClabeCommand = new AsyncRelayCommand(ResumenOpenAsync);
            CloseAddClabesPopUpCommand = new AsyncRelayCommand(CloseAddClabeAsync);
            ShowPlazosCommand = new AsyncRelayCommand(ShowPlazosAsync);
            CalculadoraCommand = new AsyncRelayCommand(CalculadoraAsync);
            AddClabeCommand = new AsyncRelayCommand(AddClabeAsync);
            RefreshInfoCommand = new AsyncRelayCommand(LoadInfo);
            this.popupNavigation = popupNavigation;

        }

        /// <summary>
        /// Removes only the topmost Mopups page, such as a message popup pushed by this class.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync();
        }

        /// <summary>
        /// Checks the new account input, registers it, then reloads the account list. The checks
        /// run in order and stop at the first failure: empty CLABE, then length, then empty alias.
        /// For example, "12345" fails the length check with its message.
        /// </summary>
        async Task AddClabeAsync()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {   

                if (string.IsNullOrEmpty(NewClabe))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba la CLABE para continuar"));
                    return;
                }

                // Only the length is checked, so any 18 characters pass here.
                if (NewClabe.Length != 18)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "La CLABE debe de tener 18 caracteres para continuar"));
                    return;
                }

                if (string.IsNullOrEmpty(NewAlias))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el Alias para continuar"));
                    return;
                }


                NewClabe newCLABE = new()
                {
                    IdCliente = SettingsService.IdUser,
                    Clabe = NewClabe,
                    Alias = NewAlias
                };

                ResponseGeneric response = await _creditoService.SendClabe(newCLABE);
                // On a service error the server message is shown between dashes, and the add popup
                // and inputs stay as they are so the user can correct them.
                if (response.Error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", $"-{response.Message}-"));
                    return;
                }


                // A null list keeps the current Cuentas rather than clearing it.
                List<ClabeInterbancaria> cuentas = await _creditoService.GetClabes();
                if (cuentas != null)
                {
                    Cuentas = cuentas;
                }

                // Closing the add popup and clearing both inputs happens only after a successful
                // send.
                IsAddClabePopupOpen = false;
                NewAlias = string.Empty;
                NewClabe = string.Empty;

            });
        }


        /// <summary>
        /// Requests a quote for the current Cantidad using the selected term's agreement and term
        /// ids. Any exception is swallowed, so a failed call leaves Calculadora unchanged and shows
        /// nothing.
        /// </summary>
        async Task CalculadoraAsync()
        {

            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                try
                {
                    Calculadora calculadora = await _creditoService.CalculadoraServicio(Cantidad, Plazo.IdConvenioEmpresa, Plazo.IdConvenioPlazo);
                    if (calculadora != null)
                    {
                        Calculadora = calculadora;
                    }
                }
                catch (Exception)
                {
                }
            });
        }
        /// <summary>
        /// Opens the terms popup only when the agreement offers more than one term; with exactly
        /// one it shows an informational message instead.
        /// </summary>
        async Task ShowPlazosAsync()
        {
            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                try
                {
                    if (Convenio.Plazos.Count() > 1)
                    {
                        IsPlazosPopupOpen = true;
                        return;
                    }
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Solo hay un plazo disponible"));
                }
                catch (Exception)
                {
                }
            });
        }
        /// <summary>
        /// Reloads the whole screen in order: amount reset, agreements, default agreement,
        /// accounts, then a quote. Exceptions are written to the console and stop the remaining
        /// steps.
        /// </summary>
        async Task LoadInfo()
        {

            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                try
                {
                    Cantidad = 0;
                    // The request sends a fixed capacidadPago of 1 together with the current user
                    // id.
                    Montos montos = new()
                    {
                        capacidadPago = 1,
                        idUsuario = SettingsService.IdUser
                    };

                    List<Convenio> convenios = await _creditoService.PostMontosServicio(montos);
                    // An empty list, as opposed to a null one, is treated as no agreements: the
                    // message is shown and, once it closes, Shell navigates back one level.
                    if (convenios != null && !convenios.Any())
                    {
                        PopUpPage popUp = new PopUpPage("Información", "No se encontraron convenios disponibles.");
                        await popupNavigation.PushAsync(popUp);

                        if (await popUp.PopupClosedTask != null)
                        {

                            await Shell.Current.GoToAsync("..");
                        }
                        return;
                    }

                    Convenios = convenios;
                    // Picks the first agreement as the default; assigning it goes through the
                    // Convenio setter and its side effects.
                    Convenio = convenios.FirstOrDefault();

                    List<ClabeInterbancaria> cuentas = await _creditoService.GetClabes();
                    if (cuentas != null)
                    {
                        Cuentas = cuentas;
                    }


                    Calculadora calculadora = await _creditoService.CalculadoraServicio(Cantidad, Plazo.IdConvenioEmpresa, Plazo.IdConvenioPlazo);
                    if (calculadora != null)
                    {
                        Calculadora = calculadora;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"DEBUG: error  {e}");
                }

            });
        }

        /// <summary>
        /// Builds the loan summary from the selected agreement, term, amount and account, closes
        /// both in-view popups, and navigates to ResumenTransaccionPage without animation.
        /// </summary>
        async Task ResumenOpenAsync()
        {

            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                // This assumes Convenio and Plazo are set, as SolicitarAsync checks them before the
                // loan popup opens; the selected account is checked here.
                if (SelectedClabe == null)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione la cuenta CLABE"));
                    return;
                }
                Obverio.App.Banca.Models.Entities.Credito.InfoPrestamo infoPrestamo = new Obverio.App.Banca.Models.Entities.Credito.InfoPrestamo
                {
                    IdConvenioEmpresa = Convenio.IdConvenioEmpresa,
                    IdConvenioPlazo = Plazo.IdConvenioPlazo,
                    Monto = Cantidad,
                    PlazoPlazo = Plazo.PlazoPlazo,
                    NumeroPlazo = Plazo.NumeroPlazo,
                    Tasa = Plazo.Tasa,
                    SolicitaAval = Convenio.SolicitaAval,
                    CantidadAvalesSolicitados = Convenio.CantidadAvalesSolicitados,
                    TipoDispersion = Convenio.TipoDispersion,
                    Clabe = SelectedClabe.Clabe
                };

                // Both popups are closed before navigation so they are not left open when the user
                // returns to this page.
                IsAddClabePopupOpen = false;
                IsPrestamoPopupOpen = false;

                // The summary is passed under the key "InfoPrestamo", taken from the type name;
                // the receiving page must read the same key.
                var navigationParameter = new Dictionary<string, object>
                {
                    {nameof(Obverio.App.Banca.Models.Entities.Credito.InfoPrestamo), infoPrestamo}
                };
                await Shell.Current.GoToAsync(nameof(Views.Prestamo.ResumenTransaccionPage), false, navigationParameter);
            });
        }


        /// <summary>
        /// Opens the add-account popup; the busy guard keeps it from firing while another command
        /// is running.
        /// </summary>
        async Task OpenAddClabesAsync()
        {

            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                IsAddClabePopupOpen = true;
            });
        }

        /// <summary>
        /// Closes the loan popup opened by SolicitarAsync without clearing the selected account or
        /// amount.
        /// </summary>
        async Task CloseClabeAsync()
        {

            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                IsPrestamoPopupOpen = false;

            });
        }
        async Task CloseAddClabeAsync()
        {

            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
                IsAddClabePopupOpen = false;

            });
        }


        /// <summary>
        /// The loan popup opens only when Validations passes, which is what lets ResumenOpenAsync
        /// read Convenio and Plazo.
        /// </summary>
        async Task SolicitarAsync()
        {

            if (IsBusy) return;

            await IsBusyFor(async () =>
            {
              if(!await Validations())
                {
                    return;
                }

                IsPrestamoPopupOpen = true;

            });
        }



        /// <summary>
        /// Raises the amount by one MultiploSolicitud while it is still below the term's Maximo.
        /// For example, with Cantidad 0, MultiploSolicitud 500 and Maximo 10000, one press gives
        /// 500. It is async void, so it has no IsBusy guard and cannot be awaited.
        /// </summary>
        async void Incrementar()
        {
         if(!await Validations())
                {
                    return;
                }
            if (Cantidad < Plazo.Maximo)
            {
                Cantidad += Convenio.MultiploSolicitud;
            }
            
        }

        /// <summary>
        /// Lowers the amount by one MultiploSolicitud while it is above the term's Minimo. For
        /// example, with Minimo 1000 and MultiploSolicitud 500, Cantidad 1500 becomes 1000, and
        /// further presses leave it at 1000.
        /// </summary>
        async void Disminuir()
        {
            if (!await Validations())
            {
                return;
            }
            if (Cantidad > Plazo.Minimo)
            {
                Cantidad -= Convenio.MultiploSolicitud;
            }
        }



        /// <summary>
        /// Checks the agreement first and the term second, showing a message for the first one
        /// missing and returning false. True means both are set, and the loan popup, increment and
        /// decrement rely on that.
        /// </summary>
        async Task<bool> Validations()
        {
            if(Convenio == null)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione el convenio del préstamo"));
                return false;
            }
            if (Plazo == null)
            {
                await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione el plazo del préstamo"));
                return false;
            }
            return true;
        }
    }
}
