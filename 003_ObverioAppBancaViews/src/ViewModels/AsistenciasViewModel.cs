/*
 * Loads the assistance list of the current membership and opens a detail page for the item the
 * user picks. RefreshCommand takes the membership from SettingsService and asks IMembresiasService
 * for its assistances. It stamps each one with the membership number and name, then publishes the
 * list and HasAsistencias; any exception shows an information popup instead. Picking an item
 * through SelectedAsistencia navigates to AsistenciaPage, passing the item under the "Asistencia"
 * key that AsistenciaViewModel reads in ApplyQueryAttributes. Each operation returns at once while
 * IsBusy is set.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Inicio;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Models.Services.Membresias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Mopups.Interfaces;
using Mopups.Pages;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class AsistenciasViewModel : ViewModelBase
    {
        //es la lista donde vamos a guardar todas nuestras asistencia
        private List<Asistencia> _asistencias;

        //Variable asistencia que nos servira para seleccionar cada elemento de la lista de asistencia
        private Asistencia _selectedAsistencia;

        //Variable que guarda la membresía actual
        private Membresia _membresia;

        //Variable que nos servira para comprobar si existen asistencias
        private bool _hasAsistencias;

        private readonly IMembresiasService _membresiasService;

        //Nos servira para hacer la navegación del popUp
        private IPopupNavigation popupNavigation;

        public List<Asistencia> Asistencias
        {
            get { return _asistencias; }
            set { SetProperty(ref _asistencias, value); }
        }

        public Asistencia SelectedAsistencia
        {
            get
            {
                return _selectedAsistencia;
            }
            set
            {

                SetProperty(ref _selectedAsistencia, value);

                // A non-null pick is cleared straight back to null before navigating. The nested
                // set with null only stores null and goes no further. Because the selection is
                // left empty, picking the same item again is still a change that reaches this
                // setter.
                if (value != null)
                {
                    SelectedAsistencia = null;
                    // The navigation task is started here; the setter itself returns without
                    // waiting for it.
                    OpenAsistenciaAsync(value);
                }
            }
        }

        public Membresia Membresia
        {
            get { return _membresia; }
            set { SetProperty(ref _membresia, value); }
        }

        public bool HasAsistencias
        {
            get { return _hasAsistencias; }
            set { SetProperty(ref _hasAsistencias, value); }
        }

        public ICommand RefreshCommand { get; }

        public AsistenciasViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IMembresiasService membresiasService) : base(dialogService, navigationService, settingsService)
        {
            _membresiasService = membresiasService;
            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            this.popupNavigation = popupNavigation;
        }

        public async Task closePopUps()
        {
            // Removes the topmost popup with animation, such as the error popup pushed by
            // RefreshAsync.
            await popupNavigation.PopAsync(true);
        }

        //Nos servira para obtener la lista de las asistencias del cliente
        private async Task RefreshAsync()
        {
            if (IsBusy)
            {
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    Membresia = SettingsService.Membresia;
                    // With no stored membership the id 0 is sent to the service.
                    var asistencias = await _membresiasService.GetAsistencias(Membresia?.Id ?? 0);
                    foreach (var asistencia in asistencias)
                    {
                        // Each item carries the membership number and name, so the object handed
                        // to the detail page holds them too.
                        asistencia.NumeroMembresia = Membresia.Numero;
                        asistencia.NombreMembresia = Membresia.Nombre;
                    }
                    Asistencias = asistencias;
                    // HasAsistencias follows the received list: an empty result sets it to false.
                    HasAsistencias = asistencias.Any();
                }
                catch (System.Exception e)
                {
                    // A message that contains "Obverio.ApiGateway" after its first character gets
                    // the dash-framed text. Any other message gets the plain text, including one
                    // that starts with that name.
                    if (e.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"), true);
                    }

                    // Only the flag is reset; Asistencias keeps whatever list the last successful
                    // refresh set.
                    HasAsistencias = false;
                }
            });
        }

        //Nos servira para abrir la pagina Asistencia pasandole la aistencia seleccionada
        private async Task OpenAsistenciaAsync(Asistencia asistencia)
        {
            if (IsBusy)
            {
                return;
            }
            await IsBusyFor(async () =>
            {
                var parameters = new Dictionary<string, object>
                {
                    {"Asistencia", asistencia},
                };

                // Shell hands the dictionary to the target page's view model, which reads the
                // object back under the same "Asistencia" key.
                await Shell.Current.GoToAsync(nameof(Views.AsistenciaPage), parameters);
            });
        }
    }
}
