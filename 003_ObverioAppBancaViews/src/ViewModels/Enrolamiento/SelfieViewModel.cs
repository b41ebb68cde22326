/*
 * Runs the selfie step of enrolment. A command opens a facial-challenge camera page as a modal,
 * and that page's result event stores three selfie images on the shared OnBoardingModel. The main
 * selfie is then compared against the customer's id. On a match, the similarity is saved and the
 * three images are uploaded one after another as document types 3, 4 and 5. Only when all three
 * uploads have succeeded is the customer record updated, after which Shell navigates to
 * DatosPersonalesPage with the same model as its query parameter; every step after the camera
 * result runs inside IsBusyFor.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.Enrolamiento;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Media;
using Mopups.Services;
using System.Windows.Input;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento;

/// <summary>
/// Shell copies the navigation parameter keyed "OnBoardingModel" into the property of the same
/// name, so the model has to arrive through navigation before the command runs; every later step
/// reads and changes this one instance.
/// </summary>
[QueryProperty(nameof(OnBoardingModel), nameof(OnBoardingModel))]
public class SelfieViewModel : ViewModelBase
{
    readonly IRegistroService _registroService;
    readonly IOnBoardingService _onBoardingService;
    /// <summary>
    /// Popups go through the shared Mopups instance rather than an injected service.
    /// </summary>
    Mopups.Interfaces.IPopupNavigation popupNavigation = MopupService.Instance;
    private OnBoardingModel _onBoardingModel;
    public OnBoardingModel OnBoardingModel { get => _onBoardingModel; set => SetProperty(ref _onBoardingModel, value); }
    private string _similitudFacial;
    /// <summary>
    /// Holds the percentage text returned by the comparison; it is also copied into
    /// DatosPersonales, where UpdateDataAsync reads it.
    /// </summary>
    public string SimilitudFacial { get => _similitudFacial; set => SetProperty(ref _similitudFacial, value); }
    /// <summary>
    /// One flag per uploaded image (types 3, 4 and 5). They start false, only UploadDocumentAsync
    /// sets them, and they last as long as this view model, so results from earlier attempts carry
    /// over.
    /// </summary>
    bool selfieBytes;
    bool selfieBytes2;
    bool selfieBytes3;

    public SelfieViewModel(IDialogService dialogService,
                           INavigationService navigationService,
                           IRegistroService registroService,
                           IOnBoardingService onBoardingService,
                           ISettingsService settingsService)
                           : base(dialogService, navigationService, settingsService)
    {
        _registroService = registroService;
        _onBoardingService = onBoardingService;
        ContinuarCommand = new AsyncRelayCommand(ContinuarAsync);
        // With this flag set, the result handler reads Fotos[1] to Fotos[3] unless
        // App.IsOnboarding is cleared before the camera result comes back.
        App.IsOnboarding = true;
    }
    public ICommand ContinuarCommand { get; }
    async Task ContinuarAsync()
    {
        // A second tap while a step is still running does nothing.
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            // A new page is built and subscribed on every run, so the result handler is tied to
            // that page instance only.
            RetosFacialesCameraPage retosFacialesCameraPage = new RetosFacialesCameraPage();
            retosFacialesCameraPage.OnRetosFacialesResult += RetosFacialesPageOnOnRetosFacialesResult;
            await Shell.Current.Navigation.PushModalAsync(retosFacialesCameraPage);
        });
    }

    async void RetosFacialesPageOnOnRetosFacialesResult(RetosFacialesCameraPage.RetosFacialesResultEventArgs result)
    {
        // A result that arrives while another step holds the busy state is ignored, and in that
        // case the camera page is not closed.
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            // The camera page is closed before the model is touched, so the later navigation
            // starts from this page.
            await Shell.Current.Navigation.PopModalAsync();
            if (OnBoardingModel.Documentos == null)
                OnBoardingModel.Documentos = new DocumentosOnBoarding();

            // Example: with IsOnboarding true and Fotos holding four images, Fotos[0] is left out,
            // and Fotos[1], Fotos[2] and Fotos[3] become the main selfie and the two challenge
            // selfies. This branch needs at least four entries and the other branch at least
            // three.
            if (App.IsOnboarding)
            {
                OnBoardingModel.Documentos.SelfieBytes = result.Fotos[1];
                OnBoardingModel.Documentos.SelfieReto2 = result.Fotos[2];
                OnBoardingModel.Documentos.SelfieReto3 = result.Fotos[3];
            }
            else
            {
                OnBoardingModel.Documentos.SelfieBytes = result.Fotos[0];
                OnBoardingModel.Documentos.SelfieReto2 = result.Fotos[1];
                OnBoardingModel.Documentos.SelfieReto3 = result.Fotos[2];
            }

            // This dictionary carries the model through the rest of the chain and becomes the
            // query for the final navigation.
            var parameters = new Dictionary<string, object>
            {
                { nameof(OnBoardingModel), OnBoardingModel },
            };

            // The comparison is started without being awaited, so this busy wrapper can finish
            // before the comparison does.
            ComparacionFacialAsync(parameters);
        });
    }

    /// <summary>
    /// The comparison runs against the customer identified by IdCliente, which Convert.ToInt32
    /// parses; an empty or non-numeric id throws, the catch below shows a message, and the flow
    /// stops.
    /// </summary>
    async Task ComparacionFacialAsync(IDictionary<string, object> parameters)
    {
        await IsBusyFor(async () =>
        {
            try
            {
                ComparacionFacialRequest request = new ComparacionFacialRequest();
                request.IdCliente = Convert.ToInt32(OnBoardingModel.IdCliente);
                // Only the main selfie is compared; the two challenge images are not sent.
                request.Destino = OnBoardingModel.Documentos.SelfieBytes;
                ComparacionFacialResponse response = await _onBoardingService.ComparacionFacial(request);

                // Error being false counts as a match, and the service's percentage text is kept
                // exactly as returned.
                if (!response.Error)
                {
                    SimilitudFacial = response.Porcentaje;
                    OnBoardingModel.DatosPersonales.SimilitudFacial = SimilitudFacial;
                    // Uploads start only after a successful comparison, and this call is not
                    // awaited.
                    UploadDocumentAsync(parameters);
                }
                else
                {
                    PopUpPage popUp = new PopUpPage("Información", "Tu rostro no coincide con la foto de tu identificación");
                    await popupNavigation.PushAsync(popUp, true);
                    // Closing the popup with a non-null result sends Shell one page back, and the
                    // model keeps the images assigned by the handler.
                    if (await popUp.PopupClosedTask != null)
                    {
                        await Shell.Current.GoToAsync("..");
                        return;
                    }
                    return;

                }
            }
            catch (Exception ex)
            {
                // Any exception in this block ends here with the generic message, including a
                // failed id parse or a null DatosPersonales.
                await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                return;
            }
        });
    }

    async Task UploadDocumentAsync(IDictionary<string, object> parameters)
    {
        await IsBusyFor(async () =>
        {
            // Each image is uploaded only if present. A null image is skipped and its flag keeps
            // its current value, which on a fresh view model is false, so no record update
            // follows.
            if (OnBoardingModel.Documentos.SelfieBytes != null)
            {

                RegistroDocumentoRequest request = new RegistroDocumentoRequest
                {
                    Documento = OnBoardingModel.Documentos.SelfieBytes,
                    IdCliente = OnBoardingModel.IdCliente,
                    TipoDocumento = "3"
                };

                try
                {
                    // The call's result is not read, so only a thrown exception counts as a
                    // failure here.
                    await _registroService.RegistroDocumento(request);
                    selfieBytes = true;
                }
                catch (Exception ex)
                {
                    selfieBytes = false;

                    // The dashed text appears when the exception message contains the gateway
                    // marker after its first character; otherwise the plain text is shown.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                    }

                    // Returning here stops the remaining uploads, so a failure on type 3 leaves
                    // types 4 and 5 unsent.
                    return;
                }
            }

            if (OnBoardingModel.Documentos.SelfieReto2 != null)
            {

                RegistroDocumentoRequest request2 = new RegistroDocumentoRequest
                {
                    Documento = OnBoardingModel.Documentos.SelfieReto2,
                    IdCliente = OnBoardingModel.IdCliente,
                    TipoDocumento = "4"
                };

                try
                {
                    await _registroService.RegistroDocumento(request2);
                    selfieBytes2 = true;
                }
                catch (Exception ex)
                {
                    selfieBytes2 = false;

                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                    }

                    // A failure here stops before type 5 is sent, while the type 3 flag stays
                    // true.
                    return;
                }
            }

            if (OnBoardingModel.Documentos.SelfieReto3 != null)
            {

                RegistroDocumentoRequest request3 = new RegistroDocumentoRequest
                {
                    Documento = OnBoardingModel.Documentos.SelfieReto3,
                    IdCliente = OnBoardingModel.IdCliente,
                    TipoDocumento = "5"
                };

                try
                {
                    await _registroService.RegistroDocumento(request3);
                    selfieBytes3 = true;
                }
                catch (Exception ex)
                {
                    selfieBytes3 = false;

                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                    }

                    return;
                }
            }

            // The record is updated only when the three upload flags are set, so a retry after a partial
            // failure can proceed with flags still set by earlier successful uploads.
            if (selfieBytes && selfieBytes2 && selfieBytes3)
            {
                // The update is started without being awaited, like the earlier steps in the
                // chain.
                UpdateDataAsync(parameters);
            }
        });
    }

    async Task UpdateDataAsync(IDictionary<string, object> parameters)
    {
        await IsBusyFor(async () =>
        {

            // The device id and the model name are sent as IdDispositivo and DeviceModel.
            GetDeviceInfo getDeviceInfo = new GetDeviceInfo();
            String deviceUUID = getDeviceInfo.GetDeviceId();
            String modelDevice = DeviceInfo.Model.ToString();

            // Only IdCliente, the birth date, the email, the facial match and the device fields
            // carry data; the identity text fields are sent empty and the numeric fields are
            // fixed. CoincidenciaFacial drops every percent sign, so a Porcentaje of "92%" is sent
            // as "92".
            RegistroClienteRequest registroClienteRequest = new RegistroClienteRequest
            {
                IdCliente = OnBoardingModel.IdCliente,
                OnboardingCompleto = 0,
                Nombre = "",
                ApellidoPaterno = "",
                ApellidoMaterno = "",
                FechaNacimiento = OnBoardingModel.DatosPersonales.FechaNacimiento,
                Curp = "",
                Email = OnBoardingModel.DatosPersonales.CorreoElectronico,
                Sexo = "",
                EntidadNacimiento = "",
                PaisNacimiento = "",
                Password = "",
                PasswordConfirm = "",
                Rfc = "",
                Actividad = "",
                CoincidenciaFacial = OnBoardingModel.DatosPersonales.SimilitudFacial.Replace("%", ""),
                SinPassword = 2,
                OnboardingPantallaPendiente = 3,
                IdDispositivo = deviceUUID,
                DeviceModel = modelDevice,
                idNacionalidad = 0,
                idPais = 0,
                Nacionalidad = ""
            };

            try
            {
                ResponseGeneric<RegistroClienteResponse> registroClienteResponse = await _registroService.RegistroCliente(registroClienteRequest);
                // A response flagged Error shows the server message between dashes and stops
                // without navigating.
                if (registroClienteResponse.Error)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-" + registroClienteResponse.Message + "-"), true);
                    return;
                }
            }
            catch (Exception ex)
            {
                // The same marker rule as in the uploads applies: dashed text only when the
                // gateway name appears after the start of the message.
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al procesar la información-"), true);
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al procesar la información"), true);
                }

                return;
            }

            // Navigation happens only after the record update succeeds, and the same dictionary is
            // passed so the next page receives the model.
            await Shell.Current.GoToAsync("DatosPersonalesPage", true, parameters);
        });
    }

    /// <summary>
    /// Single-photo path: it stores one image as the main selfie and goes straight to
    /// DatosPersonalesPage, with no comparison, upload or record update. The challenge images keep
    /// whatever values they already had.
    /// </summary>
    async void SelfiePhotoTaked(PhotoResultEventArgs result)
    {
        if (IsBusy)
        {
            return;
        }

        await IsBusyFor(async () =>
        {
            // This pops from the main page's navigation stack, while the challenge handler pops
            // through Shell.Current.
            await Application.Current.MainPage.Navigation.PopModalAsync();
            if (OnBoardingModel.Documentos == null)
                OnBoardingModel.Documentos = new DocumentosOnBoarding();
            OnBoardingModel.Documentos.SelfieBytes = result.Image;
            var parameters =
            new Dictionary<string, object>
            {
                { nameof(OnBoardingModel), OnBoardingModel },
            };

            await Shell.Current.GoToAsync("DatosPersonalesPage", true, parameters);
        });
    }

    /// <summary>
    /// Returns the captured photo as bytes, or null when the device cannot capture or the capture
    /// ends without a photo.
    /// </summary>
    async Task<byte[]> TakePhoto()
    {
        if (MediaPicker.Default.IsCaptureSupported)
        {
            FileResult photo = await MediaPicker.Default.CapturePhotoAsync();

            if (photo != null)
            {
                using Stream sourceStream = await photo.OpenReadAsync();
                MemoryStream memStream = new MemoryStream();
                // The whole image is copied into memory before ToArray, so the returned array
                // holds the complete file.
                sourceStream.CopyTo(memStream);
                return memStream.ToArray();
            }
            else
            {
                return null;
            }
        }

        return null;
    }
}
