/*
 * Loads the special benefits and coupons of the current membership, keeps a countdown label on
 * each coupon updated every second, and redeems a chosen coupon. RefreshCommand calls
 * ObtenerBeneficiosEspeciales, which fetches both lists and labels every coupon from its two flags
 * and its dates. It then drops coupons whose end day is over, starts the timer and raises change
 * notices for the two computed heights. From then on the timer rewrites each coupon's Disponible
 * every second with the same rules, until StopTimer disposes it. RedimirAsync posts a redemption
 * only for a selected coupon labelled "Obtener cupón", and reloads on success. Picking a benefit
 * navigates to BeneficioEspecialPage.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Inicio;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Models.Services.Membresias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.PopUps;
using Mopups.Interfaces;
using Mopups.Pages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class BeneficiosEspecialesViewModel : ViewModelBase
    {
        //es la lista donde vamos a guardar todas nuestras BeneficioEspecial
        private List<BeneficioEspecial> _beneficioEspecial;
        /// <summary>
        /// Replaced with a new collection on every load rather than edited in place; the timer and
        /// RedimirAsync enumerate whichever collection is current.
        /// </summary>
        private ObservableCollection<Cupon> _cupones;

        //Variable beneficioEspecial que nos servira para seleccionar cada elemento de la lista de BeneficioEspecial
        private BeneficioEspecial _selectedBeneficioEspecial;

        //Variable cupon que nos servira para seleccionar cada elemento de la lista de cupon
        private Cupon _selectedCupon;

        //Variable que guarda la membresía actual
        private Membresia _membresia;

        //Variable que nos servira para comprobar si existen beneficios especiales
        private bool _hasBeneficiosEspeciales;
        /// <summary>
        /// Set from the coupon list as the service returns it, before expired coupons are filtered
        /// out.
        /// </summary>
        private bool _hasCupones;

        //Variable para cambiar el estado del flotante
        private bool _isFloatingOpen;
        //Variable para cambiar el estado del flotante de la imagen del mapa
        private bool _isFloatingOpenImage;

        private string _fechaVencimiento;

        //Variable para hacer un contador
        private System.Threading.Timer _timer;

        /// <summary>
        /// Source of the benefit and coupon lists and the target of coupon redemptions.
        /// </summary>
        private readonly IMembresiasService _membresiasService;

        //Nos servira para hacer la navegación del popUp
        private IPopupNavigation popupNavigation;

        public List<BeneficioEspecial> BeneficiosEspeciales
        {
            get { return _beneficioEspecial; }
            set { SetProperty(ref _beneficioEspecial, value); }
        }

        public BeneficioEspecial SelectedBeneficioEspecial
        {
            get
            {
                return _selectedBeneficioEspecial;
            }
            set
            {
                SetProperty(ref _selectedBeneficioEspecial, value);

                // Same pattern as the assistance list: the pick is reset to null so the same
                // benefit can be picked again, then the detail page is opened without awaiting the
                // navigation task.
                if (value != null)
                {
                    SelectedBeneficioEspecial = null;
                    OpenSeguroAsync(value);
                }
            }
        }

        public ObservableCollection<Cupon> Cupones
        {
            get { return _cupones; }
            set { SetProperty(ref _cupones, value); }
        }

        /// <summary>
        /// RedimirAsync reads this; while it is null a redemption request does nothing.
        /// </summary>
        public Cupon SelectedCupon
        {
            get
            {
                return _selectedCupon;
            }
            set
            {
                SetProperty(ref _selectedCupon, value);
            }
        }

        public Membresia Membresia
        {
            get { return _membresia; }
            set { SetProperty(ref _membresia, value); }
        }

        public bool HasBeneficiosEspeciales
        {
            get { return _hasBeneficiosEspeciales; }
            set { SetProperty(ref _hasBeneficiosEspeciales, value); }
        }

        public bool HasCupones
        {
            get { return _hasCupones; }
            set { SetProperty(ref _hasCupones, value); }
        }

        //Propiedad que nos servira para poder abrir y cerrar el flotante en la pagina
        public bool IsFloatingOpen
        {
            get { return _isFloatingOpen; }
            set { SetProperty(ref _isFloatingOpen, value); }
        }

        //Propiedad que nos servira para poder abrir y cerrar el flotante en la pagina
        public bool IsFloatingOpenImage
        {
            get { return _isFloatingOpenImage; }
            set { SetProperty(ref _isFloatingOpenImage, value); }
        }

        public string FechaVencimiento
        {
            get { return _fechaVencimiento; }
            set { SetProperty(ref _fechaVencimiento, value); }
        }

        /// <summary>
        /// Each benefit counts 200 units, so 3 benefits give 600, and a null or empty list gives 0.
        /// The value is computed on every read, so bindings see a new value only when
        /// OnPropertyChanged is raised for it.
        /// </summary>
        public int HeightBeneficios
        {
            get
            {
                if (BeneficiosEspeciales == null || BeneficiosEspeciales.Count() == 0)
                {
                    return 0;
                }
                else
                {
                    return BeneficiosEspeciales.Count() * 200;
                }
            }
        }

        /// <summary>
        /// On iOS, fewer than 6 coupons get 220 each (5 give 1100) and 6 or more get 200 each (6
        /// give 1200). Other platforms always use 200 each. A null or empty collection gives 0.
        /// Like HeightBeneficios it has no backing field.
        /// </summary>
        public int HeightCupones
        {
            get
            {
                if (Cupones == null || Cupones.Count() == 0)
                {
                    return 0;
                }
                else
                {
                    if (Device.RuntimePlatform == "iOS")
                    {
                        if (Cupones.Count() < 6)
                        {
                            return Cupones.Count() * 220;
                        }
                        else
                        {
                            return Cupones.Count() * 200;
                        }
                    }
                    else
                    {
                        return Cupones.Count() * 200;
                    }
                }
            }
        }

        public ICommand RefreshCommand { get; }

        public BeneficiosEspecialesViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IMembresiasService membresiasService) : base(dialogService, navigationService, settingsService)
        {
            _membresiasService = membresiasService;
            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            this.popupNavigation = popupNavigation;
        }

        public async Task closePopUps()
        {
            await popupNavigation.PopAsync(true);
        }
        

        //Nos servira para obtener la lista de las BeneficioEspecial del cliente
        private async Task RefreshAsync()
        {
            // A refresh requested while another operation is running returns without doing
            // anything.
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    await ObtenerBeneficiosEspeciales();
                }
                catch (Exception e)
                {
                    // Parse failures on coupon dates also end up here, because
                    // ObtenerBeneficiosEspeciales lets them propagate. The dash-framed text is
                    // used only when "Obverio.ApiGateway" appears after the first character of the
                    // message.
                    if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"), true);
                    }

                    // Only the benefits flag is reset; both lists and HasCupones keep their
                    // previous values.
                    HasBeneficiosEspeciales = false;
                }

            });
        }

        private async Task ObtenerBeneficiosEspeciales()
        {
            Membresia = SettingsService.Membresia;

            // With no stored membership the id 0 is sent.
            var beneficiosEspeciales = await _membresiasService.GetBeneficiosEspeciales(Membresia?.Id ?? 0);

            foreach (var benefit in beneficiosEspeciales.Beneficio)
            {
                // Stamped onto each benefit so the object passed to the detail page carries them;
                // both are null when no membership is stored.
                benefit.NumeroMembresia = Membresia?.Numero;
                benefit.NombreMembresia = Membresia?.Nombre;
            }
            BeneficiosEspeciales = beneficiosEspeciales.Beneficio;
            HasBeneficiosEspeciales = beneficiosEspeciales.Beneficio.Any();
            // Evaluated on the unfiltered service list, before expired coupons are removed further
            // down.
            HasCupones = beneficiosEspeciales.Cupones.Any();

            // Each coupon's Disponible label comes from its two flags. Both true gives "Obtener
            // cupón", the only label RedimirAsync accepts. Each of the other three combinations
            // shows either a countdown to a target day or "No hay cupones disponibles".
            foreach (var item in beneficiosEspeciales.Cupones)
            {
                if (item.Folios_disponibles && item.Esta_en_periodo)
                {
                    item.Disponible = "Obtener cupón";
                }
                else if (!item.Folios_disponibles && item.Esta_en_periodo)
                {
                    // Dates arrive as yyyyMMdd strings. ParseExact throws FormatException for any
                    // other shape, which aborts the whole load. A parsed day starts at 00:00.
                    if (item.Fecha_estimada_proxima_carga != null)
                    {
                        DateTime dateTime1 = DateTime.ParseExact(item.Fecha_estimada_proxima_carga, "yyyyMMdd", null);
                        DateTime dateTime2 = DateTime.Now;

                        var comparidation = CompareDates(dateTime1, dateTime2);
                        // Only a target later than now produces a countdown; a target equal to or
                        // earlier than now falls back to "No hay cupones disponibles".
                        if (comparidation.Equals(false) || comparidation.Equals("False"))
                        {
                            item.Disponible = "No hay cupones disponibles";
                        }
                        else
                        {
                            // The difference is split into TimeSpan parts: Days holds whole days,
                            // and Hours, Minutes and Seconds hold the remainders. For example, 1
                            // day 2 h 3 min 4 s reads "1 d, 2 h, 3 m, 4 s".
                            var diferencia = dateTime1.Subtract(dateTime2);
                            var days = diferencia.Days;
                            var hours = diferencia.Hours;
                            var minutes = diferencia.Minutes;
                            var seconds = diferencia.Seconds;

                            item.Disponible = "Cupones agotados,\n próximos disponibles en:\n " + days + " d, " + hours + " h, " + minutes + " m, " + seconds + " s ";
                        }
                    }
                    else
                    {
                        item.Disponible = "No hay cupones disponibles";
                    }
                }
                else if (item.Folios_disponibles && !item.Esta_en_periodo)
                {
                    // Coupons that still have folios but are outside their period count down to
                    // Fecha_proxima_redimir rather than to the estimated next load date.
                    if (item.Fecha_proxima_redimir != null)
                    {
                        DateTime dateTime1 = DateTime.ParseExact(item.Fecha_proxima_redimir, "yyyyMMdd", null);
                        DateTime dateTime2 = DateTime.Now;

                        var comparidation = CompareDates(dateTime1, dateTime2);
                        if (comparidation.Equals(false) || comparidation.Equals("False"))
                        {
                            item.Disponible = "No hay cupones disponibles";
                        }
                        else
                        {
                            var diferencia = dateTime1.Subtract(dateTime2);
                            var days = diferencia.Days;
                            var hours = diferencia.Hours;
                            var minutes = diferencia.Minutes;
                            var seconds = diferencia.Seconds;

                            item.Disponible = "Próximo disponible:: \n" + days + " d, " + hours + " h, " + minutes + " m, " + seconds + " s ";
                        }
                    }
                    else
                    {
                        item.Disponible = "No hay cupones disponibles";
                    }

                    item.SeeCupon = item.Ultimo_folio.Any();
                }
                else if (!item.Folios_disponibles && !item.Esta_en_periodo)
                {
                    // With neither folios nor period, the countdown targets the estimated next
                    // load date, as in the second branch.
                    if (item.Fecha_estimada_proxima_carga != null)
                    {
                        DateTime dateTime1 = DateTime.ParseExact(item.Fecha_estimada_proxima_carga, "yyyyMMdd", null);
                        DateTime dateTime2 = DateTime.Now;

                        var comparidation = CompareDates(dateTime1, dateTime2);
                        if (comparidation.Equals(false) || comparidation.Equals("False"))
                        {
                            item.Disponible = "No hay cupones disponibles";
                        }
                        else
                        {
                            var diferencia = dateTime1.Subtract(dateTime2);
                            var days = diferencia.Days;
                            var hours = diferencia.Hours;
                            var minutes = diferencia.Minutes;
                            var seconds = diferencia.Seconds;

                            item.Disponible = "Cupones agotados, próximos disponibles en: \n" + days + " d, " + hours + " h, " + minutes + " m, " + seconds + " s ";
                        }
                    }
                    else
                    {
                        item.Disponible = "No hay cupones disponibles";
                    }
                }
                
                // SeeCupon is true when the coupon has at least one entry in Ultimo_folio; it is
                // set here for every coupon, whatever its flags.
                item.SeeCupon = item.Ultimo_folio.Any();
            }

            // The unfiltered list is assigned first because the filter below reads from Cupones.
            Cupones = beneficiosEspeciales.Cupones;

            // All four branches require the same date check and together cover every flag
            // combination. A coupon is therefore kept exactly when the end of its Fecha_fin day is
            // later than now, so it disappears once its end day is over.
            List<Cupon> filteredCupones = Cupones.Where(cupone => 
            {
                // A Fecha_fin in any shape other than yyyyMMdd throws here, just like the other
                // dates.
                DateTime fecha_vencimiento = DateTime.ParseExact(cupone.Fecha_fin, "yyyyMMdd", null).AddDays(1);
                DateTime fecha_actual = DateTime.Now;
                var comparidation = CompareDates(fecha_vencimiento, fecha_actual);

                if (comparidation == true && cupone.Folios_disponibles == true && cupone.Esta_en_periodo == true) 
                {
                    return true;
                }
                if (comparidation == true && cupone.Folios_disponibles == false && cupone.Esta_en_periodo == true)
                {
                    return true;
                }
                if (comparidation == true && cupone.Folios_disponibles == true && cupone.Esta_en_periodo == false)
                {
                    return true;
                }
                if (comparidation == true && cupone.Folios_disponibles == false && cupone.Esta_en_periodo == false)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }).ToList();

            // The filtered list goes into a new collection, which raises one change notice for
            // Cupones. This is the collection the timer and RedimirAsync then work on.
            Cupones = new ObservableCollection<Cupon>(filteredCupones);
            
            // Runs on every load, including the reload after a successful redemption.
            StartTimer(); // Iniciar el contador al final del método

            // The heights have no backing field. Without these notices, bindings would keep the
            // sizes from before the load.
            OnPropertyChanged(nameof(HeightBeneficios));
            OnPropertyChanged(nameof(HeightCupones));
        }

        /// <summary>
        /// Returns true only when date1 is strictly later than date2; equal instants give false.
        /// </summary>
        public static bool CompareDates(DateTime date1, DateTime date2)
        {
            // Comparar las fechas y devolver verdadero si date1 tiene una representación cronológica mayor que date2.
            if (date1.CompareTo(date2) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stops the countdown while the page is away; the refresh on its return starts it again.
        /// </summary>
        public void StopTimer() => _timer?.Dispose();

        private void StartTimer()
        {
            // Disposing any running timer first keeps repeated loads from leaving several timers
            // rewriting the same labels.
            _timer?.Dispose();

            // Iniciar el contador con un intervalo de 1 segundo
            _timer = new System.Threading.Timer(state =>
            {
                // Reads whichever collection Cupones holds at the moment of each tick.
                foreach (var item in Cupones)
                {
                    // Actualizar la propiedad Disponible de cada elemento en la colección
                    if (item.Folios_disponibles && item.Esta_en_periodo)
                    {
                        item.Disponible = "Obtener cupón";
                    }
                    else if (!item.Folios_disponibles && item.Esta_en_periodo)
                    {
                        // Same rule as during loading: count down to the estimated next load while
                        // it is still ahead; otherwise show no coupons.
                        if (item.Fecha_estimada_proxima_carga != null)
                        {
                            DateTime dateTime1 = DateTime.ParseExact(item.Fecha_estimada_proxima_carga, "yyyyMMdd", null);
                            DateTime dateTime2 = DateTime.Now;

                            var comparidation = CompareDates(dateTime1, dateTime2);
                            if (comparidation.Equals(false) || comparidation.Equals("False"))
                            {
                                item.Disponible = "No hay cupones disponibles";
                            }
                            else
                            {
                                var diferencia = dateTime1.Subtract(dateTime2);
                                var days = diferencia.Days;
                                var hours = diferencia.Hours;
                                var minutes = diferencia.Minutes;
                                var seconds = diferencia.Seconds;

                                item.Disponible = "Cupones agotados,\n próximos disponibles en:\n " + days + " d, " + hours + " h, " + minutes + " m, " + seconds + " s ";
                            }
                        }
                        else
                        {
                            item.Disponible = "No hay cupones disponibles";
                        }
                    }
                    else if (item.Folios_disponibles && !item.Esta_en_periodo)
                    {
                        // Coupons outside their period that still have folios count down to
                        // Fecha_proxima_redimir.
                        if (item.Fecha_proxima_redimir != null)
                        {
                            DateTime dateTime1 = DateTime.ParseExact(item.Fecha_proxima_redimir, "yyyyMMdd", null);
                            DateTime dateTime2 = DateTime.Now;

                            var comparidation = CompareDates(dateTime1, dateTime2);
                            if (comparidation.Equals(false) || comparidation.Equals("False"))
                            {
                                item.Disponible = "No hay cupones disponibles";
                            }
                            else
                            {
                                var diferencia = dateTime1.Subtract(dateTime2);
                                var days = diferencia.Days;
                                var hours = diferencia.Hours;
                                var minutes = diferencia.Minutes;
                                var seconds = diferencia.Seconds;

                                item.Disponible = "Próximo disponible:\n " + days + " d, " + hours + " h, " + minutes + " m, " + seconds + " s ";
                            }
                        }
                        else
                        {
                            item.Disponible = "No hay cupones disponibles";
                        }
                    }
                    else if (!item.Folios_disponibles && !item.Esta_en_periodo)
                    {
                        // Neither folios nor period: the countdown targets the estimated next load
                        // date.
                        if (item.Fecha_estimada_proxima_carga != null)
                        {
                            DateTime dateTime1 = DateTime.ParseExact(item.Fecha_estimada_proxima_carga, "yyyyMMdd", null);
                            DateTime dateTime2 = DateTime.Now;

                            var comparidation = CompareDates(dateTime1, dateTime2);
                            if (comparidation.Equals(false) || comparidation.Equals("False"))
                            {
                                item.Disponible = "No hay cupones disponibles";
                            }
                            else
                            {
                                var diferencia = dateTime1.Subtract(dateTime2);
                                var days = diferencia.Days;
                                var hours = diferencia.Hours;
                                var minutes = diferencia.Minutes;
                                var seconds = diferencia.Seconds;

                                item.Disponible = "Cupones agotados,\n próximos disponibles en:\n " + days + " d, " + hours + " h, " + minutes + " m, " + seconds + " s ";
                            }
                        }
                        else
                        {
                            item.Disponible = "No hay cupones disponibles";
                        }
                    }
                }
            }, null, TimeSpan.Zero, TimeSpan.FromSeconds(1));
        }
        
        /// <summary>
        /// Nos llevara a la pagina BeneficioEspecial pasandole el beneficioEspecial seleccionada
        /// </summary>
        /// <param name="beneficioEspecial"></param>
        /// <returns></returns>
        private async Task OpenSeguroAsync(BeneficioEspecial beneficioEspecial)
        {
            // A pick made while another operation is running is dropped, even though the selection
            // has already been cleared.
            if (IsBusy)
            {
                return;
            }
            await IsBusyFor(async () =>
            {
                var parameters = new Dictionary<string, object>
                {
                    {"BeneficioEspecial", beneficioEspecial},
                };

                // BeneficioEspecialViewModel reads the object back under the same
                // "BeneficioEspecial" key in its ApplyQueryAttributes.
                await Shell.Current.GoToAsync(nameof(BeneficioEspecialPage), parameters);
            });
        }

        /// <summary>
        /// Nos servira para redimir el cupón seleccionado
        /// </summary>
        /// <returns></returns>
        public async Task RedimirAsync()
        {
            // A redemption requested while another operation is running returns without sending
            // anything.
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                // With no selected coupon the command completes without a request.
                if (SelectedCupon != null)
                {
                    System.Console.WriteLine("Cupon id " + SelectedCupon.Id);
                    
                    foreach (var item in Cupones)
                    {
                        // A request is sent only when the coupon's id matches the selection and
                        // its current label is "Obtener cupón". Labelling gives that text only
                        // when Folios_disponibles and Esta_en_periodo are both true. Since the
                        // timer rewrites labels every second, the check sees the latest label.
                        if (SelectedCupon.Id.Equals(item.Id) && item.Disponible.Equals("Obtener cupón"))
                        {
                            // The id goes through its string form into int.Parse, so it must print
                            // as a whole number within int range; otherwise a FormatException or
                            // OverflowException is thrown.
                            var redimirCuponRequest = new RedimirCuponRequest
                            {
                                IdUsuario = SettingsService.IdUser,
                                IdBeneficio = int.Parse(SelectedCupon.Id.ToString())
                            };

                            // As in the loads, the membership id falls back to 0 when none is
                            // stored.
                            var responseRedimir = await _membresiasService.RedimirCuponPost(Membresia?.Id ?? 0, redimirCuponRequest);
                            // On success the lists are reloaded first, so the new labels and the
                            // restarted timer are in place before the confirmation popup appears.
                            // A reported error shows a failure popup and leaves the lists as they
                            // were.
                            if (responseRedimir.Error == false)
                            {
                                await ObtenerBeneficiosEspeciales();
                                await popupNavigation.PushAsync(new PopUpPage("Información", "Cupón obtenido"), true);
                            }
                            else
                            {
                                await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrio un problema al obtener el cupón"), true);
                            }

                        }

                    }
                }
            });
        }
    }

}
