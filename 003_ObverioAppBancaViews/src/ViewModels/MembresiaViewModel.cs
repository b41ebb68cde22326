/*
 * Backs the membership screen. RefreshAsync reads the stored membership from settings and builds
 * the benefit tiles from its flags. Setting BeneficioSeleccionado to a tile routes to the page for
 * that tile's Id. OpenTerminosAsync fetches the membership's assistance entries and opens the
 * first one's URL in a web view. The Ids assigned in RefreshAsync must match the cases in
 * OpenBeneficioAsync, and every action returns early while IsBusy is set, so a second tap during
 * busy work is dropped.
 */
using Obverio.App.Banca.Models.Entities.Inicio;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Models.Services.Membresias;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Mopups.Interfaces;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Views.Views.PopUps;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class MembresiaViewModel : ViewModelBase
    {
        #region Attributes
        private Membresia _membresia;
        private List<Beneficio> _opciones;
        private Beneficio _beneficioSeleccionado;
        private IPopupNavigation popupNavigation;
        private readonly IMembresiasService _membresiasService;
        #endregion Attributes

        #region Properties
        public Membresia Membresia
        {
            set => SetProperty(ref _membresia, value);
            get => _membresia;
        }

        /// <summary>
        /// Assigning raises the change notification every time, even for the same list. Because
        /// this is a plain List, items added to it later would not reach the view, so RefreshAsync
        /// builds a whole new list and assigns it once.
        /// </summary>
        public List<Beneficio> Opciones
        {
            set
            {
                _opciones = value;
                OnPropertyChanged();
            }
            get => _opciones;
        }

        public Beneficio BeneficioSeleccionado
        {
            set
            {
                SetProperty(ref _beneficioSeleccionado, value);
                // The selection is stored and then cleared at once, so picking the same tile again
                // still changes the value; the nested set with null only clears the field.
                // OpenBeneficioAsync is started without being awaited, so the setter returns
                // before navigation ends.
                if (value != null)
                {
                    BeneficioSeleccionado = null;
                    OpenBeneficioAsync(value);
                }
            }
            get => _beneficioSeleccionado;
        }

        #endregion Properties

        #region Commands
        public ICommand RefreshCommand { get; }

        public ICommand OpenTerminos { get; }
        #endregion Commands

        #region Constructors

        public MembresiaViewModel(
                IPopupNavigation popupNavigation,
                IDialogService dialogService,
                INavigationService navigationService,
                ISettingsService settingsService,
                IMembresiasService membresiasService) : base(dialogService, navigationService, settingsService)
        {

            _membresiasService = membresiasService;
            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            OpenTerminos = new AsyncRelayCommand(OpenTerminosAsync);
            this.popupNavigation = popupNavigation;
        }
        #endregion Constructors
        private async Task OpenTerminosAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                // A missing membership and an Id of 0 are treated the same way and both lead to
                // the no-membership popup in the else branch.
                var idMembresia = Membresia?.Id ?? 0;
                if (idMembresia != 0)
                {
                    var asistencia = await _membresiasService.GetAsistencias(idMembresia);
                    // Only the navigation step is inside the try. If the returned list is empty,
                    // asistencia[0] throws and the catch shows the same no-membership popup.
                    try
                    {
                        if (asistencia is not null)
                        {
                            // The URL is escaped so that it stays a single query value of the
                            // WebViewPage route.
                            await Shell.Current.GoToAsync($"WebViewPage?url={Uri.EscapeDataString(asistencia[0].Url)}");
                        }
                    }
                    catch (Exception ex)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Aun no cuentas con una membresía, contacta a tu administrador-"));
                    }

                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Aun no cuentas con una membresía, contacta a tu administrador-"));
                }

            });
        }

        private async Task RefreshAsync()
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                // Reads the membership already stored in settings, so no service call is made
                // here. When none is stored, an empty Membresia is used so the flag checks below
                // still run.
                var result = SettingsService.Membresia;
                if (result != null)
                {
                    Membresia = result;
                }
                else
                {

                    Membresia = new();
                }
                var beneficios = new List<Beneficio>();

                // Id 0 is always added, so Opciones has at least one entry even without a
                // membership. Each later entry depends on one flag; for example, a membership with
                // only Seguros and Prestamos set gives Ids 0, 2 and 3.
                beneficios.Add(new Beneficio { Id = 0, Nombre = "Beneficios Especiales", Imagen = "beneficiosespmenbresia" });

                if (Membresia.BeneficiosEspeciales)
                {
                    // Id 1, Asistencias, depends on the BeneficiosEspeciales flag rather than on a
                    // flag of its own.
                    beneficios.Add(new Beneficio { Id = 1, Nombre = "Asistencias", Imagen = "asistenciasmembresia" });
                }
                if (Membresia.Seguros)
                {
                    beneficios.Add(new Beneficio { Id = 2, Nombre = "Seguros", Imagen = "segurosmembresia" });
                }
                if (Membresia.Prestamos)
                {
                    beneficios.Add(new Beneficio { Id = 3, Nombre = "Mis préstamos", Imagen = "prestamosmembresia" });
                }
                if (Membresia.Trabajo)
                {
                    beneficios.Add(new Beneficio { Id = 4, Nombre = "Mi trabajo", Imagen = "mitrabajomembresia" });
                }
                if (Membresia.RedDescuentos)
                {
                    beneficios.Add(new Beneficio { Id = 5, Nombre = "Red de descuentos", Imagen = "reddescuentosmembresia" });
                }

                Opciones = beneficios;
            });
        }

        private async Task OpenBeneficioAsync(Beneficio beneficio)
        {
            if (IsBusy) return;
            await IsBusyFor(async () =>
            {
                // The cases follow the Ids assigned in RefreshAsync, and an Id with no case does
                // nothing.
                switch (beneficio.Id)
                {
                    case 0:
                        await Shell.Current.GoToAsync("BeneficiosEspecialesPage");
                        break;
                    case 1:
                        await Shell.Current.GoToAsync("AsistenciasPage");
                        break;
                    case 2:
                        await Shell.Current.GoToAsync("SegurosPage");
                        break;
                    case 3:
                        // Only this case uses an absolute route, which switches to the Prestamo
                        // section of Main instead of pushing a page onto the current stack.
                        await Shell.Current.GoToAsync("//Main/Prestamo");
                        break;
                    case 4:
                        await Shell.Current.GoToAsync("TrabajoPage");
                        break;
                    case 5:
                        await Shell.Current.GoToAsync("RedDescuentosPage");
                        break;

                    default:
                        break;
                }
            });
        }
    }
}
