/*
 * Fetches loan details from the credit service, keeps only those in one of three status groups,
 * fills in missing status labels and exposes the result as a bindable list. Three check flags pick
 * the group; setting any flag to true clears the other two and starts Refresh, so at most one
 * group is selected after each change. SelectedStatusCommand sets the flags from a string, and the
 * constructor selects the active group, so a load starts as soon as the view model is built.
 * OpenDetailCommand passes the chosen loan to a detail route, and load or navigation failures are
 * reported through a popup pushed on the injected popup navigation.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Credito;
using Obverio.App.Banca.Models.Services.Credito;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Mopups.Interfaces;
using Mopups.Services;
using Obverio.App.Banca.Models.Entities;

namespace Obverio.App.Banca.Views.ViewModels.Prestamo
{
    public class MisPrestamosViewModel : ViewModelBase
    {
        #region Services

        private readonly ICreditoService _creditoService;
        /// <summary>
        /// Popup stack used both to show the error popups in Refresh and OpenDetail and to close
        /// the top popup in closePopUps.
        /// </summary>
        IPopupNavigation popupNavigation;
        #endregion

        private CuentaAhorro _cuentaAhorro;
        public CuentaAhorro CuentaAhorro
        {
            get => _cuentaAhorro;
            set
            {
                _cuentaAhorro = value;
            }
        }

        #region Variables

        /// <summary>
        /// Replaced with a new empty collection at the start of every Refresh, so bindings see a
        /// fresh instance rather than a cleared one.
        /// </summary>
        private ObservableCollection<PrestamoDetalle> _prestamos;
        public ObservableCollection<PrestamoDetalle> Prestamos
        {
            get { return _prestamos; }
            set { SetProperty(ref _prestamos, value); }
        }

        /// <summary>
        /// Set from the filtered list at the end of a successful load; a failed load leaves the
        /// previous value in place.
        /// </summary>
        private bool _hasPrestamos;
        public bool HasPrestamos
        {
            get => _hasPrestamos;
            set => SetProperty(ref _hasPrestamos, value);
        }

        private bool _isCheckedActive;
        public bool IsCkeckedActive
        {
            get { return _isCheckedActive; }

            // The Refresh task is started without being awaited, so the setter returns before
            // loading finishes. Setting the sibling flags to false does not recurse into another
            // refresh, because only a true value triggers one.
            set
            {
                SetProperty(ref _isCheckedActive, value);

                if (value)
                {
                    IsCkeckedPending = false;
                    IsCkeckedHistory = false;
                    // Runs even when the flag was already true, so selecting the same group again
                    // reloads it.
                    Refresh();
                }
            }
        }

        private bool _isCheckedPending;
        public bool IsCkeckedPending
        {
            get { return _isCheckedPending; }

            set
            {
                SetProperty(ref _isCheckedPending, value);

                if (value)
                {
                    IsCkeckedActive = false;
                    IsCkeckedHistory = false;
                    Refresh();
                }
            }
        }

        private bool _isCheckedHistory;
        public bool IsCkeckedHistory
        {
            get { return _isCheckedHistory; }

            set
            {
                SetProperty(ref _isCheckedHistory, value);

                if (value)
                {
                    IsCkeckedActive = false;
                    IsCkeckedPending = false;
                    Refresh();
                }
            }
        }
        #endregion

        #region Commands

        public ICommand RefreshCommand { get; set; }

        public ICommand OpenDetailCommand { get; set; }

        public ICommand SelectedStatusCommand { get; set; }

        #endregion


        public MisPrestamosViewModel(IPopupNavigation popupNavigation, 
                                     IDialogService dialogService,
                                     INavigationService navigationService,
                                     ISettingsService settingsService,
                                     ICreditoService creditoService) : base(dialogService,
                                                                            navigationService,
                                                                            settingsService)
        {
            
            _creditoService = creditoService;
            this.popupNavigation = popupNavigation;

            // Each command wraps an async method; the private methods do the IsBusy checks
            // themselves.
            RefreshCommand = new AsyncRelayCommand(async () => await Refresh());
            OpenDetailCommand = new AsyncRelayCommand<PrestamoDetalle>(async (projecto) => await OpenDetail(projecto));
            SelectedStatusCommand = new AsyncRelayCommand<string>(async (param) => await SelectedStatus(param));
            // Setting this flag to true starts the first Refresh during construction. The two
            // false assignments that follow start no further load.
            IsCkeckedActive = true;
            IsCkeckedPending = false;
            IsCkeckedHistory = false;
        }
        /// <summary>
        /// Pops the topmost popup with animation.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync(true);
        }

        private async Task Refresh()
        {
            // Maps raw status codes to display labels. It is used only for loans whose
            // EstatusString is null; a code that has no entry makes the indexer throw
            // KeyNotFoundException, which the catch below turns into the error popup.
            var statusDictionary = new Dictionary<int, string>()
            {
                { -500 , "Alta de Tarjeta Prime" },
                { -31 , "Congelado para Liquidación" },
                { -30 , "Aprobacion Especial Rechazada" },
                { -29 , "Pendiente Aprobacion Especial" },
                { -27 , "Por aplicar Pago de Servicio" },
                { -26 , "C - Pendiente Validar Avales" },
                { -25 , "Rechazada por Documentación Legal" },
                { -24 , "Validar documentos legal" },
                { -23 , "Pendiente subir documentos legal" },
                { -21 , "Pendiente subir los documentos" },
                { -20 , "Rechazada por Documentación" },
                { -19 , "En proceso de captura" },
                { -17 , "Solicitud Caducada" },
                { -18 , "Por Definir Estatus" },
                { -16 , "Moroso" },
                { -15 , "Error Dispersión" },
                { -13 , "Rechazo Banco" },
                { -12 , "Dispersión Pendiente" },
                { -11 , "Pendiente por aprobar documentos" },
                { -10 , "Congelado Definitivamente" },
                { -5 , "Por Entregar" },
                { -4 , "Cancelado" },
                { -3 , "Estado Rechazado" },
                { -2 , "Sin Abono" },
                { -1 , "Pendiente por Aprobar" },
                { 0 , "Activo" },
                { 1 , "Terminado" },
                { 2 , "Sustituido" },
                { 6 , "Congelado para Sustitución" },
                { 10 , "Proyección a Pagar Excedente" },
                { 15 , "Pendiente Respuesta Banco" },
                { 17 , "Por Validar Llamadas" }
            };

            // A refresh requested while IsBusy is set is dropped rather than queued, so a flag
            // change at that moment does not reload the list.
            if (IsBusy)
            {
                return;
            }

            // The list is emptied before the fetch, so it stays empty if the call fails.
            Prestamos = new ObservableCollection<PrestamoDetalle>();

            await IsBusyFor(async () =>
            {
                try
                {
                    var prestamos = await _creditoService.MisPrestamosAsync();
                    // At most one branch applies because the setters keep the flags exclusive. If
                    // all three flags are false, for example after IsCkeckedActive is set to false
                    // directly, no filter runs and every fetched loan is shown.
                    if (IsCkeckedActive)
                    {

                        // ToList keeps the result a List, which the ForEach call below relies on.
                        prestamos = prestamos.Where(x => x.Estatus == (int)EstatusPrestamos.SIN_USAR_2 ||
                                                         x.Estatus == (int)EstatusPrestamos.ALTA_TARJETA_PRIME ||
                                                         x.Estatus == (int)EstatusPrestamos.SIN_ABONO ||
                                                         x.Estatus == (int)EstatusPrestamos.ERROR_DIPERCION ||
                                                         x.Estatus == (int)EstatusPrestamos.RECHAZO_BANCO ||
                                                         x.Estatus == (int)EstatusPrestamos.ACTIVO ||
                                                         x.Estatus == (int)EstatusPrestamos.CONGELADO_PARA_SUSTITUCION ||
                                                         x.Estatus == (int)EstatusPrestamos.PROYECCION_A_PAGAR_EXCENDENTE).ToList();
                    }
                    if (IsCkeckedPending)
                    {
                        // Loans still in process: capture, document upload or review, approvals,
                        // guarantors, dispersion, bank response and call validation.
                        prestamos = prestamos.Where(x => x.Estatus == (int)EstatusPrestamos.PENDIENTE_APROB_ESPECIAL ||
                                                        x.Estatus == (int)EstatusPrestamos.CAPTURA_PENDIENTE ||
                                                        x.Estatus == (int)EstatusPrestamos.PEND_INGRESO_DOC ||
                                                        x.Estatus == (int)EstatusPrestamos.PEND_REV_DOCS_LEGALES ||
                                                        x.Estatus == (int)EstatusPrestamos.PEND_DOC_LEGALES ||
                                                        x.Estatus == (int)EstatusPrestamos.PEND_AVALES ||
                                                        x.Estatus == (int)EstatusPrestamos.ESPERANDO_DEFINIR_ESTATUS ||
                                                        x.Estatus == (int)EstatusPrestamos.DISPERSION_PENDIENTE ||
                                                        x.Estatus == (int)EstatusPrestamos.DOC_A_REVISAR ||
                                                        x.Estatus == (int)EstatusPrestamos.POR_ENTREGAR ||
                                                        x.Estatus == (int)EstatusPrestamos.PENDIENTE_X_APROBAR ||
                                                        x.Estatus == (int)EstatusPrestamos.PENDIENTE_RESP_BANCO ||
                                                        x.Estatus == (int)EstatusPrestamos.PORT_VALIDAR_LLAMADAS).ToList();
                    }
                    if (IsCkeckedHistory)
                    {

                        // Closed or rejected loans, including expired, cancelled, finished and
                        // definitively frozen ones.
                        prestamos = prestamos.Where(x => x.Estatus == (int)EstatusPrestamos.SOLICITUD_CADUCADA ||
                                                         x.Estatus == (int)EstatusPrestamos.CONGELADO_PARA_LIQUIDACION ||
                                                         x.Estatus == (int)EstatusPrestamos.APR_ESPECIAL_RECHAZADA ||
                                                         x.Estatus == (int)EstatusPrestamos.RECHAZADA_DOC_LEGALES ||
                                                         x.Estatus == (int)EstatusPrestamos.RECHAZADO_X_DOCUMENTACION || 
                                                         x.Estatus == (int)EstatusPrestamos.ESTADO_RECHAZADO ||
                                                         x.Estatus == (int)EstatusPrestamos.MORROSO ||
                                                         x.Estatus == (int)EstatusPrestamos.CONGELADO_DEFINITIVO ||
                                                         x.Estatus == (int)EstatusPrestamos.CANCELADO ||
                                                         x.Estatus == (int)EstatusPrestamos.TERMINADO).ToList();
                    }
                    // Adding items one at a time to the bound collection raises a change
                    // notification per loan.
                    prestamos?.ForEach(x =>
                    {
                        if (x.EstatusString is null)
                        {
                            // A label already supplied by the service is kept; only a null label
                            // is filled in from the code table.
                            x.EstatusString = statusDictionary[(int)x.Estatus];
                        }
                        Prestamos.Add(x);
                    });

                    // Reflects the filtered list, not the full fetch, so a user with loans in
                    // other groups still gets false here.
                    HasPrestamos = prestamos.Any();
                }
                catch (Exception e)
                {
                    // IndexOf greater than zero means the marker must appear after the first
                    // character. A message beginning with the marker returns 0 and takes the
                    // plain-message branch; a message such as "Call to Obverio.ApiGateway failed"
                    // returns a positive index and gets the dashed text.
                    if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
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

        private async Task OpenDetail(PrestamoDetalle prestamo)
        {
            // Ignores taps while another operation holds IsBusy, which avoids pushing the detail
            // page twice from quick repeated taps.
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    // The loan object travels as a Shell navigation parameter under the key
                    // "Prestamo", so the receiving page must use that same key.
                    var param = new Dictionary<string, object>
                        {
                            { "Prestamo", prestamo }
                        };
                    // Navigation is relative to the current Shell location and animated.
                    await Shell.Current.GoToAsync("DetallePrestamoPage", true, param);
                }
                catch (Exception e)
                {
                    if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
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
        /// An unrecognised or null parameter falls to default and changes nothing, so no refresh
        /// happens.
        /// </summary>
        private async Task SelectedStatus(string param)
        {
            switch (param)
            {
                case "Activo":
                    IsCkeckedActive = true;
                    IsCkeckedPending = false;
                    IsCkeckedHistory = false;
                    break;
                case "Pendiente":
                    // Only the assignment that sets a flag to true triggers a load. For
                    // "Pendiente": IsCkeckedActive false does nothing, IsCkeckedPending true
                    // clears the others and starts Refresh, and IsCkeckedHistory false does
                    // nothing. Each recognised value therefore causes exactly one refresh.
                    IsCkeckedActive = false;
                    IsCkeckedPending = true;
                    IsCkeckedHistory = false;
                    break;
                case "Historial":
                    IsCkeckedActive = false;
                    IsCkeckedPending = false;
                    IsCkeckedHistory = true;
                    break;
                default:
                    break;
            }
        }
    }
}
