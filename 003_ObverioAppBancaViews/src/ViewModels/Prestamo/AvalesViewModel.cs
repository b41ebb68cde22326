/*
 * Drives the guarantor and NIP step of a loan request. Shell navigation passes in the loan data
 * and the answered questions through ApplyQueryAttributes. LoadAvalesAsync then builds one text
 * entry per requested guarantor and turns the answers into Respuestas. ConfirmAsync checks each
 * entry with the credit service and opens the NIP popup, and SolicitarPrestamoAsync verifies the
 * NIP before it sends the full request and returns to the home route. A side path lets the user
 * register a new security code by email or SMS and then confirm it with a validation code, with
 * the popup flags and Nip shared and reset by each command as it moves between popups.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.CodigoSeguridad;
using Obverio.App.Banca.Models.Entities.Credito;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.Credito;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Mopups.Interfaces;
using Mopups.Pages;
using Mopups.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels.Prestamo
{
    public class AvalesViewModel: ViewModelBase, IQueryAttributable
    {
        /// <summary>
        /// Set once the guarantors pass backend validation. Nothing in this class sets it back to
        /// false, so later confirmations skip the check and keep the Avales from that run.
        /// </summary>
        private bool _avalesValidados;
        private bool _isNipPopupOpen;
        private bool _isCodePopupOpen;
        private bool _radioButtonEmail;
        private bool _radioButtonSms;
        /// <summary>
        /// Nip holds both the NIP typed to authorize the loan and the new code typed in the
        /// security code popup; the popup commands clear it when switching between them.
        /// </summary>
        private string _nip;
        /// <summary>
        /// Guarantor identifiers accepted by the backend. Validations rebuilds this list and the
        /// loan request sends it as Avales.
        /// </summary>
        private List<string> _avales;
        private InfoPrestamo _infoPrestamo;
        /// <summary>
        /// One entry control per requested guarantor, created by LoadAvalesAsync; Validations reads
        /// their Text.
        /// </summary>
        private List<OutlinedEntry> _listaAvales;
        private List<Models.Questions> _questions;
        /// <summary>
        /// Answers built from Questions by LoadAvalesAsync and sent unchanged with the loan
        /// request.
        /// </summary>
        private List<Respuestas> _respuestas;

        private readonly ICreditoService _creditoService;
        private readonly ICodigoSeguridadService _codigoSeguridadService;
        private bool _isCodeValPopupOpen;
        private string _codeVal;

        public List<string> Avales
        {
            get { return _avales; }
            set
            {
                _avales = value;
                OnPropertyChanged("Avales");
            }
        }

        public InfoPrestamo InfoPrestamo
        {
            get { return _infoPrestamo; }
            set
            {
                _infoPrestamo = value;
                OnPropertyChanged("InfoPrestamo");
            }
        }

        public List<OutlinedEntry> ListaAvales
        {
            get { return _listaAvales; }
            set
            {
                _listaAvales = value;
                OnPropertyChanged("ListaAvales");
            }
        }

        public bool AvalesValidados
        {
            get { return _avalesValidados; }
            set
            {
                _avalesValidados = value;
                OnPropertyChanged("AvalesValidados");
            }
        }

        public string Nip
        {
            get => _nip;
            set => SetProperty(ref _nip, value);
        }

        public bool IsNipPopupOpen
        {
            get => _isNipPopupOpen;
            set
            {
                _isNipPopupOpen = value;
                OnPropertyChanged("IsNipPopupOpen");
            }
        }

        public bool IsCodePopupOpen
        {
            get => _isCodePopupOpen;
            set
            {
                _isCodePopupOpen = value;
                OnPropertyChanged("IsCodePopupOpen");
            }
        }

        public bool RadioButtonEmail
        {
            get => _radioButtonEmail;
            set
            {
                _radioButtonEmail = value;
                OnPropertyChanged("RadioButtonEmail");
            }
        }

        public bool RadioButtonSms
        {
            get => _radioButtonSms;
            set
            {
                _radioButtonSms = value;
                OnPropertyChanged("RadioButtonSms");
            }
        }

        public List<Models.Questions> Questions
        {
            get => _questions;
            set
            {
                _questions = value;
                OnPropertyChanged("Questions");
            }
        }

        public List<Respuestas> Respuestas
        {
            get => _respuestas;
            set
            {
                _respuestas = value;
                OnPropertyChanged("Respuestas");
            }
        }
        //PopUpValidationCode
        public string CodeVal
        {
            get => _codeVal;
            set
            {
                _codeVal = value;
                OnPropertyChanged("CodeVal");
            }
        }

        public bool IsCodeValPopupOpen
        {
            get => _isCodeValPopupOpen;
            set
            {
                _isCodeValPopupOpen = value;
                OnPropertyChanged("IsCodeValPopupOpen");
            }
        }

        //Commands
        public ICommand CancelCommand { get; }
        public ICommand ConfirmCommand { get; }
        public ICommand LoadAvalesCommand { get; }
        public ICommand SolicitarPrestamoCommand { get; }
        public ICommand NuevoCodigoPopUpCommand { get; }
        public ICommand CloseCodigoPopUpCommand { get; }
        public ICommand SendCodigoPopUpCommand { get; }
        public ICommand SendCodeValPopUpCommand { get; }
        public ICommand CloseCodeValPopUpCommand { get; }
        public ICommand CloseNipPopupCommand { get; }

        /// <summary>
        /// Mopups popup stack that shows every message to the user in this class; closePopUps pops
        /// from it.
        /// </summary>
        IPopupNavigation popupNavigation;

        /// <summary>
        /// Each command wraps one private method in AsyncRelayCommand, and the popup service is
        /// stored for all message popups.
        /// </summary>
        public AvalesViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, ICreditoService creditoService, ICodigoSeguridadService codigoSeguridadService) : base(dialogService, navigationService, settingsService)
        {
            _creditoService = creditoService;
            _codigoSeguridadService = codigoSeguridadService;
            CancelCommand = new AsyncRelayCommand(CancelAsync);
            ConfirmCommand = new AsyncRelayCommand(ConfirmAsync);
            LoadAvalesCommand = new AsyncRelayCommand(LoadAvalesAsync);
            SolicitarPrestamoCommand = new AsyncRelayCommand(SolicitarPrestamoAsync);
            NuevoCodigoPopUpCommand = new AsyncRelayCommand(NuevoCodigoPopUpAsync);
            CloseCodigoPopUpCommand = new AsyncRelayCommand(CloseCodigoPopUpAsync);
            SendCodigoPopUpCommand = new AsyncRelayCommand(SendCodigoPopUpAsync);
            SendCodeValPopUpCommand = new AsyncRelayCommand(SendCodeValPopUpAsync);
            CloseCodeValPopUpCommand = new AsyncRelayCommand(CloseCodeValPopUpAsync);
            CloseNipPopupCommand = new AsyncRelayCommand(CloseNipPopupAsync);
            this.popupNavigation = popupNavigation;
        }

        #region PopUpConfig

        /// <summary>
        /// Pops the topmost popup page with animation.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync(true);           
        }

        private async Task CloseNipPopupAsync()
        {
            IsNipPopupOpen = false;
        }

        private async Task CloseCodeValPopUpAsync()
        {
            IsCodeValPopupOpen = false;
        }

        /// <summary>
        /// Sends the validation code together with the current user's id. On success the code is
        /// cleared and the validation popup closes. On an empty code or a service error the popup
        /// stays open with CodeVal untouched, so the user can retry, and the service message is
        /// shown between dashes.
        /// </summary>
        private async Task SendCodeValPopUpAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                if (string.IsNullOrEmpty(CodeVal))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el código de validación"), true);
                    return;
                }
                CodigoSeguridadResponse codigoSeguridadResponse = await _codigoSeguridadService.PostRestorationCode(SettingsService.IdUser, CodeVal);
                if (!codigoSeguridadResponse.error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación con éxito"), true);
                    CodeVal = "";
                    IsCodeValPopupOpen = false;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + codigoSeguridadResponse.message + "-"), true);
                    return;
                }
            });
        }


        /// <summary>
        /// Registers a new security code by email or SMS, and email wins if both flags are set. An
        /// empty Nip or a service error returns early and keeps the popup and inputs as they are.
        /// After a successful send the validation popup opens, and the trailing reset then runs as
        /// well. With no method chosen, the message is shown and the trailing reset closes the
        /// popup, so the user has to open it again.
        /// </summary>
        private async Task SendCodigoPopUpAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                if (string.IsNullOrEmpty(Nip))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Escriba el nuevo código de seguridad"), true);
                    return;
                }
                if (RadioButtonEmail)
                {
                    CodigoSeguridadResponse codigoSeguridadResponse = await _codigoSeguridadService.PostRestorationEmailNipAsync(Nip);
                    if (!codigoSeguridadResponse.error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"), true);
                        Nip = "";
                        RadioButtonEmail = false;
                        RadioButtonSms = false;
                        IsCodePopupOpen = false;
                        IsCodeValPopupOpen = true;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + codigoSeguridadResponse.message + "-"), true);
                        return;
                    }
                }
                else if (RadioButtonSms)
                {
                    CodigoSeguridadResponse codigoSeguridadResponse = await _codigoSeguridadService.PostRestorationSmsNipAsync(Nip);
                    if (!codigoSeguridadResponse.error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Confirmación enviada con éxito"), true);
                        Nip = "";
                        RadioButtonEmail = false;
                        RadioButtonSms = false;
                        IsCodePopupOpen = false;
                        IsCodeValPopupOpen = true;
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + codigoSeguridadResponse.message + "-"), true);
                        return;
                    }
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Seleccione un método de confirmación"), true);
                }
                // Reached after a successful send or when no method was chosen; on success these
                // repeat values already set above.
                Nip = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = false;
            });
        }

        /// <summary>
        /// Closes both the NIP popup and the code popup and clears the code inputs; the IsBusy
        /// check drops the tap while another command is running.
        /// </summary>
        private async Task CloseCodigoPopUpAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                IsNipPopupOpen = false;
                Nip = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = false;
            });
        }

        /// <summary>
        /// Swaps the NIP popup for the new security code popup, clearing Nip first so the loan NIP
        /// typed so far does not carry over as the new code.
        /// </summary>
        private async Task NuevoCodigoPopUpAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                IsNipPopupOpen = false;
                Nip = "";
                RadioButtonEmail = false;
                RadioButtonSms = false;
                IsCodePopupOpen = true;
            });
        }

        #endregion

        /// <summary>
        /// Verifies the NIP first and sends the loan request only when that succeeds. The request
        /// combines InfoPrestamo fields with the Avales collected by Validations and the Respuestas
        /// built by LoadAvalesAsync, so both must have run before. Any exception is caught and
        /// shown as a generic error popup.
        /// </summary>
        private async Task SolicitarPrestamoAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                try
                {
                    // Nip is passed as typed; an empty value is not blocked here and is left to
                    // the service.
                    CodigoSeguridadResponse codigoSeguridadResponse = await _codigoSeguridadService.PostVerifyNipAsync(Nip);
                    if (!codigoSeguridadResponse.error)
                    {
                        PrestamoSolicitud prestamoSolicitud = new PrestamoSolicitud()
                        {
                            IdUsuario = SettingsService.IdUser,
                            Clabe = InfoPrestamo.Clabe,
                            IdConvenioEmpresa = InfoPrestamo.IdConvenioEmpresa,
                            IdConvenioPlazo = InfoPrestamo.IdConvenioPlazo,
                            Plazo = InfoPrestamo.PlazoPlazo.ToString(),
                            NumeroPlazo = InfoPrestamo.NumeroPlazo,
                            TasaDiaria = InfoPrestamo.Tasa,
                            Cantidad = InfoPrestamo.Monto,
                            Nip = Nip,
                            TipoDispersion = InfoPrestamo.TipoDispersion.ToString(),
                            Avales = Avales,
                            Respuestas = Respuestas
                        };
                        // The response's Message is shown after navigation whatever its outcome.
                        Obverio.App.Banca.Models.Entities.ResponseGeneric solicitarPrestamo = await _creditoService.SolicitarCredito(prestamoSolicitud);
                        IsNipPopupOpen = false;
                        // Absolute Shell route, so the app leaves this page for the home tab
                        // before the result popup is pushed over it.
                        await Shell.Current.GoToAsync($"//Main/Inicio?newLogin=false");
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + solicitarPrestamo.Message + "-"), true);
                    }
                    else
                    {
                        // A rejected NIP leaves the NIP popup open with Nip still filled, so the
                        // user can correct it.
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + codigoSeguridadResponse.message + "-"), true);
                    }
                }
                catch (Exception ex)
                {
                    // The two branches differ only in the surrounding dashes, which mark
                    // exceptions whose message contains the gateway name after its first
                    // character.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"), true);
                    }
                }
            });
        }

        /// <summary>
        /// Guarantors are validated once, then the NIP popup opens. Later calls only open the NIP
        /// popup while AvalesValidados stays true.
        /// </summary>
        private async Task ConfirmAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                if(!AvalesValidados) //Solo si no estan validados realiza la validacion contra backend, si se regresa de la 2da vista y sigue con la solicitud no vuelve a validar los avales
                {
                    //Realiza las validaciones a los avales, si retorna false hubo un error y se sale del metodo
                    if (!await Validations()) return;
                    // Shown only on the first successful validation, since later calls skip this
                    // block.
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Los avales fueron aprobados, y que puede continuar a solicitar el credito"), true);
                    AvalesValidados = true;
                }
                // Reached after the first successful validation and on every later call.
                IsNipPopupOpen = true;
            });            
        }

        /// <summary>
        /// Must run after ApplyQueryAttributes, since it reads InfoPrestamo and Questions. Each
        /// call replaces the entries, so text typed earlier is dropped. Example:
        /// CantidadAvalesSolicitados = 2 gives two entries; zero gives none, and Validations then
        /// returns true with an empty Avales list.
        /// </summary>
        private async Task LoadAvalesAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                ListaAvales = new List<OutlinedEntry>();
                List<Respuestas> respuestas = new List<Respuestas>();
                for (int i = 0; i < InfoPrestamo.CantidadAvalesSolicitados; i++)
                {
                    OutlinedEntry outlinedEntry = new OutlinedEntry()
                    {
                        Margin = new Thickness(30, 10, 30, 0),
                        Placeholder = "No. Empleado / teléfono / correo electrónico",
                        Keyboard = Keyboard.Text,
                    };

                    // The shared "FormControl" style is applied only if the resource exists and is
                    // a Style; otherwise the entry keeps its default look.
                    if (Application.Current.Resources.TryGetValue("FormControl", out object style))
                    {
                        if (style is Style customEntryStyle)
                        {
                            outlinedEntry.Style = customEntryStyle;
                        }
                    }
                    ListaAvales.Add(outlinedEntry);
                }

                foreach (var preguntas in Questions)
                {
                    Respuestas respuesta = new Respuestas()
                    {
                        IdPregunta = preguntas.Id,
                        Respuesta = preguntas.SelectedAnswer.Equals("Si") ? true : false
                    };
                    respuestas.Add(respuesta);
                }
                Respuestas = respuestas;
            });
        }
        
        /// <summary>
        /// Checks the entries in order and stops at the first empty one or the first the backend
        /// rejects, showing a message and returning false. Avales is rebuilt on each call, so after
        /// a failure it holds only the entries accepted before it. Example: three entries with the
        /// second one empty give one ValidarAvales call, one item in Avales and a result of false.
        /// </summary>
        private async Task<bool> Validations()
        {
            Avales = new List<string>();
            foreach (OutlinedEntry outlinedEntry in ListaAvales)
            {
                string valorEntry = outlinedEntry.Text;
                if (string.IsNullOrEmpty(valorEntry))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Debes de agregar todos los avales para continuar"), true);
                    return false;
                }
                // Each guarantor is checked on its own against the current user and the loan's
                // company agreement.
                Obverio.App.Banca.Models.Entities.Credito.Avales avales = new Obverio.App.Banca.Models.Entities.Credito.Avales()
                {
                    Id_usuario = SettingsService.IdUser,
                    Id_convenio_empresa = InfoPrestamo.IdConvenioEmpresa,
                    Aval = valorEntry
                };

                Obverio.App.Banca.Models.Entities.ResponseGeneric response = await _creditoService.ValidarAvales(avales);
                if (response.Error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + response.Message + "-"), true);
                    return false;
                }

                Avales.Add(valorEntry);
            }
            return true;
        }

        /// <summary>
        /// Leaves the flow by the same absolute home route used after a loan request, without
        /// clearing any state here.
        /// </summary>
        private async Task CancelAsync()
        {
            await Shell.Current.GoToAsync($"//Main/Inicio?newLogin=false");
        }

        /// <summary>
        /// Both keys must be in the query, or the indexer throws; a value of another type becomes
        /// null through the as cast, so both must arrive as these types before LoadAvalesAsync
        /// runs.
        /// </summary>
        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            InfoPrestamo = query["InfoPrestamo"] as InfoPrestamo;
            Questions = query["Questions"] as List<Models.Questions>;
        }
    }
}
