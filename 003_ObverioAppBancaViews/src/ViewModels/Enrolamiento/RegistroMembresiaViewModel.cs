/*
 * Handles enrolment by membership. The user enters a membership number and a folio, the attempt is
 * registered, and the membership form opens. The constructor creates OnBoardingModel with empty
 * personal, membership, address and terms parts, so bindings can write to DatosMembresia before
 * any command runs. OpenFormAsync checks both values, calls NuevoRegistro with type "Membresia",
 * stores the returned IdCliente, and passes the same model to FormularioMembresiaPage.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Enrolamiento;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.Devices.Sensors;
using Mopups.Interfaces;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento
{
    public class RegistroMembresiaViewModel : ViewModelBase
    {
        private readonly IOnBoardingService _onBoardingService;
        private IPopupNavigation popupNavigation;

        private OnBoardingModel onBoardingModel;
        public OnBoardingModel OnBoardingModel { get => onBoardingModel; set => SetProperty(ref onBoardingModel, value); }



        public ICommand OpenFormCommand { get; }

        public RegistroMembresiaViewModel(IPopupNavigation popupNavigation, IDialogService dialogService,
        INavigationService navigationService, ISettingsService settingsService, IOnBoardingService onBoardingService) : base(dialogService, navigationService, settingsService)
        {
            _onBoardingService = onBoardingService;
            // These parts must exist because OpenFormAsync reads DatosMembresia without a null
            // check.
            OnBoardingModel = new OnBoardingModel
            {
                DatosPersonales = new DatosPersonalesOnBoarding(),
                DatosMembresia = new DatosMembresiaOnBoarding(),
                DatosDomicilio = new DatosDomicilioOnBoarding(),
                TerminosCondiciones = new TerminosOnBoarding(),

            };
            OpenFormCommand = new AsyncRelayCommand(OpenFormAsync);

            this.popupNavigation = popupNavigation;
        }

        /// <summary>
        /// Returns at once if IsBusy. The number is checked before the folio, and each missing
        /// value shows its own popup and stops.
        /// </summary>
        private async Task OpenFormAsync()
        {
            if (IsBusy)
            {
                return;
            }
            await IsBusyFor(async () =>
            {

                if (string.IsNullOrEmpty(OnBoardingModel.DatosMembresia.Numero))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Debes de ingresar tu número de membresia"), true);
                    return;
                }
                if (string.IsNullOrEmpty(OnBoardingModel.DatosMembresia.Folio))
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Debes de ingresar tu número de folio"), true);
                    return;
                }

                try
                {
                    //Coordenadas
                    var location = await Geolocation.Default.GetLastKnownLocationAsync();
                    Guid guid = Guid.NewGuid();
                    var responseNewRegistro = await _onBoardingService.NuevoRegistro(new RegisterRequest() { Membresia = OnBoardingModel.DatosMembresia.Numero, Codigo = OnBoardingModel.DatosMembresia.Folio, OnBoardingType = "Membresia", Tipo = "0", Longitud = location?.Longitude.ToString(), Latitud = location?.Latitude.ToString(), IdDispositivo = guid.ToString() });

                    // An error response shows the service message wrapped in dashes. It stops
                    // before navigation and leaves IdCliente unchanged.
                    if (responseNewRegistro.Error)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-" + responseNewRegistro.Message + "-"), true);
                        return;
                    }
                    OnBoardingModel.IdCliente = responseNewRegistro.Result.IdCliente;
                }
                catch (Exception ex)
                {
                    // Messages containing "Obverio.ApiGateway" after their first character get the
                    // dashed text. Otherwise the plain text is shown.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                    }
                    // Any exception also stops before navigation.
                    return;
                }

                var parameters = new Dictionary<string, object>()
                            {
                                { "OnBoardingModel", OnBoardingModel }
                            };

                // The model under "OnBoardingModel" carries the IdCliente just stored.
                await Shell.Current.GoToAsync("FormularioMembresiaPage", true, parameters);

            });
        }






    }
}
