/*
 * Runs the identity-document step of onboarding: the user picks passport, INE or migratory form, a
 * modal camera page captures the image, an OCR service call fills the shared OnBoardingModel, and
 * the stored images are then uploaded before the client record is updated and Shell moves on to
 * the selfie page. Control passes through events rather than return values. Continue opens a
 * camera page, and that page's OnPhotoResult handler closes it and runs OCR; for INE, the front
 * handler opens a second camera page for the back. The ocr flags and OnBoardingModel.Documentos
 * are the state these handlers share, and uploading starts only after every side of the chosen
 * document has been read.
 */
using CommunityToolkit.Mvvm.Input;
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
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;

using Microsoft.Maui.Storage;
using Mopups.Interfaces;
using SkiaSharp;
using System.Globalization;
using Microsoft.Maui.Media;
using CommunityToolkit.Maui.Views;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento
{
	/// <summary>
	/// Shell fills OnBoardingModel from the navigation parameter of the same name. Every photo
	/// handler dereferences it, so this page must be reached with that parameter supplied.
	/// </summary>
	[QueryProperty(nameof(OnBoardingModel), nameof(OnBoardingModel))]
	public class TipoIDViewModel : ViewModelBase
	{
		/// <summary>
		/// Runs the OCR calls for each document type; each handler reads its response into
		/// OnBoardingModel.
		/// </summary>
		readonly IOnBoardingService _onBoardingService;
		/// <summary>
		/// Used for both the per-document uploads and the final client registration call.
		/// </summary>
		readonly IRegistroService _registroService;
		/// <summary>
		/// Shows the error and information popups on top of the camera flow.
		/// </summary>
		IPopupNavigation popupNavigation;

		private OnBoardingModel _onBoardingModel;

		public OnBoardingModel OnBoardingModel
		{
			get => _onBoardingModel;
			set => SetProperty(ref _onBoardingModel, value);
		}

		/// <summary>
		/// The three frame flags act as a radio group: FrameSelected sets exactly one of them true,
		/// and Continue reads them to choose which camera page to open.
		/// </summary>
		private bool _pasaporteFrameSelected;
		public bool PasaporteFrameSelected
		{
			get { return _pasaporteFrameSelected; }
			set { SetProperty(ref _pasaporteFrameSelected, value); }
		}

		private bool _ineFrameSelected;
		public bool IneFrameSelected
		{
			get { return _ineFrameSelected; }
			set { SetProperty(ref _ineFrameSelected, value); }
		}

		private bool _formaMigratoriaFrameSelected;
		public bool FormaMigratoriaFrameSelected
		{
			get { return _formaMigratoriaFrameSelected; }
			set { SetProperty(ref _formaMigratoriaFrameSelected, value); }
		}

		/// <summary>
		/// These record which OCR reads succeeded. ocrFront gates opening the INE back camera, and
		/// ocrFront together with ocrBack gates the upload in IneBackPhotoTaked.
		/// </summary>
		bool ocrFront = false;
		bool ocrBack = false;
		bool ocrPassport = false;
		bool ocrMigratory = false;

		public ICommand FrameSelectedCommand { get; set; }
		public ICommand ContinueCommand { get; set; }

		/// <summary>
		/// Kept in a field so IneFrontPhotoTaked can unsubscribe from the same page instance that
		/// raised the event.
		/// </summary>
		private IneCameraPage _ineCameraPage;

		public TipoIDViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, IRegistroService registroService, ISettingsService settingsService, IOnBoardingService onBoardingService)
			: base(dialogService, navigationService, settingsService)
		{
			_onBoardingService = onBoardingService;
			_registroService = registroService;
			// The command parameter is the frame name from the view ("Pasaporte", "INE" or
			// "FormaMigratoria"), which FrameSelected matches.
			FrameSelectedCommand = new AsyncRelayCommand<string>(FrameSelected);
			ContinueCommand = new AsyncRelayCommand(Continue);
			// INE starts preselected, so Continue has a frame to act on even if the user never
			// taps one.
			IneFrameSelected = true;
			this.popupNavigation = popupNavigation;
		}

		async Task FrameSelected(string parameter)
		{
			// Each case clears the other two flags so only one frame shows as selected; any other
			// parameter matches no case and leaves the current selection unchanged.
			switch (parameter)
			{
				case "Pasaporte":
					PasaporteFrameSelected = true;
					IneFrameSelected = false;
					FormaMigratoriaFrameSelected = false;
					break;

				case "INE":
					PasaporteFrameSelected = false;
					IneFrameSelected = true;
					FormaMigratoriaFrameSelected = false;
					break;

				case "FormaMigratoria":
					PasaporteFrameSelected = false;
					IneFrameSelected = false;
					FormaMigratoriaFrameSelected = true;
					break;
			}
		}

		async Task Continue()
		{
			// Leaves early when the base view model already reports busy, so repeated taps do not
			// push several camera pages.
			if (IsBusy)
				return;

			await IsBusyFor(async () =>
			{
				try
				{
					// With FrameSelected keeping one flag true, only one of these three blocks
					// runs. Continue finishes once the modal is shown, and the flow resumes in the
					// subscribed OnPhotoResult handler.
					if (IneFrameSelected)
					{
						// The true argument pairs with the front-side handler; the back side is
						// later opened with false and IneBackPhotoTaked.
						_ineCameraPage = new IneCameraPage(true);

						_ineCameraPage.OnPhotoResult += IneFrontPhotoTaked;
						await Application.Current.MainPage.Navigation.PushModalAsync(_ineCameraPage);
					}

					if (PasaporteFrameSelected)
					{

						var popup = new PasaporteCameraPage();
						popup.OnPhotoResult += PasaporteCameraPage_OnPhotoResult;
						await Application.Current.MainPage.Navigation.PushModalAsync(popup);
					}

					if (FormaMigratoriaFrameSelected)
					{

						FormaMigratoriaCameraPage popup = new FormaMigratoriaCameraPage();
						popup.OnPhotoResult += FormaMigratoriaPhotoTaked;
						await Application.Current.MainPage.Navigation.PushModalAsync(popup);


					}
				}
				catch (Exception ex)
				{
					// When IndexOf finds the gateway name beyond position 0, the message is
					// wrapped in dashes; otherwise the plain text is shown. The same pattern
					// repeats in every catch block below.
					if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
					{
						await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error  con el ID seleccionado-"), true);
					}
					else
					{
						await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error  con el ID seleccionado"), true);
					}
				}
			});
		}

		private async void PasaporteCameraPage_OnPhotoResult(PhotoResultEventArgs result)
		{
			// The camera modal is popped before the OCR call, so any error popup appears over this
			// page rather than over the camera.
			await Application.Current.MainPage.Navigation.PopModalAsync();
			try
			{
				// Any failure from here on, including the OCR call or the date parsing, lands in
				// the catch below, and then nothing is uploaded and the user stays on this page.
				var OCRPassport = await _onBoardingService.OcrPasaporte(new OcrPasaporteRequest { Passport = result.Image });

				OnBoardingModel.DatosPersonales ??= new DatosPersonalesOnBoarding();
				OnBoardingModel.Documentos ??= new DocumentosOnBoarding();
				OnBoardingModel.Documentos.PasaporteBytes = result.Image;
				ocrPassport = true;
				OnBoardingModel.DatosPersonales.Nombre = OCRPassport.Surname;
				OnBoardingModel.DatosPersonales.ApellidoPaterno = OCRPassport.FirstSurname;
				OnBoardingModel.DatosPersonales.ApellidoMaterno = OCRPassport.SecondSurname;
				// The OCR date must match two-digit day, two-digit month and four-digit year
				// separated by slashes; any other shape makes ParseExact throw a FormatException.
				OnBoardingModel.DatosPersonales.FechaNacimiento = DateTime.ParseExact(OCRPassport.DateBirth, "dd/MM/yyyy", CultureInfo.InvariantCulture);
				// This maps the document's sex letter to the model's code: "H" becomes "M", "M"
				// becomes "F", and anything else becomes an empty string. The same mapping is used
				// for the other two documents.
				OnBoardingModel.DatosPersonales.Genero = OCRPassport.Sex == "H" ? "M" : OCRPassport.Sex == "M" ? "F" : String.Empty;
				OnBoardingModel.DatosPersonales.NumIdentidicacion = OCRPassport.PassportNumber;
				OnBoardingModel.DatosPersonales.Nacionalidad = OCRPassport.Nationality;

				OnBoardingModel.DatosDomicilio ??= new DatosDomicilioOnBoarding();
				OnBoardingModel.DatosDomicilio.Pais = OCRPassport.Country;

				// The model is passed under the key "OnBoardingModel", which the next page
				// receives through its own query property; the dictionary travels through the
				// upload step to the navigation call.
				var navigationParameters = new Dictionary<string, object>()
				{
					{ "OnBoardingModel", OnBoardingModel }
				};

				if (ocrPassport)
				{
					UploadDocumentAsync(navigationParameters);
				}
			}
			catch (Exception ex)
			{
				if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
				{
					await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error  con el ID seleccionado-"), true);
				}
				else
				{
					await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error  con el ID seleccionado"), true);
				}
			}
		}

		private async void FormaMigratoriaPhotoTaked(PhotoResultEventArgs result)
		{
			await Application.Current.MainPage.Navigation.PopModalAsync();
			try
			{
				// Same sequence as the passport handler: close the camera, run OCR, copy the
				// fields into the model, store the image bytes, then upload.
				var OCRFormaMigratoria = await _onBoardingService.OcrFormaMigratoria(new OcrFormaMigratoriaRequest { FormaMigratoria = result.Image });

				OnBoardingModel.DatosPersonales ??= new DatosPersonalesOnBoarding();
				OnBoardingModel.DatosPersonales.Nombre = OCRFormaMigratoria.Name;
				OnBoardingModel.DatosPersonales.ApellidoPaterno = OCRFormaMigratoria.FirstSurname;
				OnBoardingModel.DatosPersonales.ApellidoMaterno = OCRFormaMigratoria.SecondSurname;
				OnBoardingModel.DatosPersonales.Curp = OCRFormaMigratoria.Curp;
				OnBoardingModel.DatosPersonales.LugarNacimiento = OCRFormaMigratoria.Country;
				OnBoardingModel.DatosPersonales.FechaNacimiento = DateTime.ParseExact(OCRFormaMigratoria.DateBirth, "dd/MM/yyyy", CultureInfo.InvariantCulture);
				OnBoardingModel.DatosPersonales.Genero = OCRFormaMigratoria.Sex == "H" ? "M" : OCRFormaMigratoria.Sex == "M" ? "F" : String.Empty;
				// For this document, the identification number comes from the Nue field of the OCR
				// response.
				OnBoardingModel.DatosPersonales.NumIdentidicacion = OCRFormaMigratoria.Nue;
				OnBoardingModel.DatosDomicilio ??= new DatosDomicilioOnBoarding();
				OnBoardingModel.DatosDomicilio.Pais = OCRFormaMigratoria.Country;
				OnBoardingModel.Documentos ??= new DocumentosOnBoarding();
				OnBoardingModel.Documentos.FormaMiggratoriaBytes = result.Image;
				ocrMigratory = true;

				var navigationParameters = new Dictionary<string, object>()
				{
					{ "OnBoardingModel", OnBoardingModel }
				};

				if (ocrMigratory)
				{
					UploadDocumentAsync(navigationParameters);
				}
			}
			catch (Exception ex)
			{
				if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
				{
					await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error  con el ID seleccionado-"), true);
				}
				else
				{
					await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error  con el ID seleccionado"), true);
				}
			}
		}

		private async void IneFrontPhotoTaked(PhotoResultEventArgs result)
		{
			if (IsBusy)
				return;

			await IsBusyFor(async () =>
			{
				// Unsubscribes first so that the front page cannot fire this handler again once
				// processing has begun.
				_ineCameraPage.OnPhotoResult -= IneFrontPhotoTaked;
				await Application.Current.MainPage.Navigation.PopModalAsync();

				try
				{
					// If IdCliente cannot be converted by Convert.ToInt32, the call throws before
					// the request is sent, and the catch below clears ocrFront.
					var response = await _onBoardingService.OcrIneFront(new OcrIneFrontRequest { CredencialElectorFront = result.Image, IdCliente = Convert.ToInt32(OnBoardingModel.IdCliente) });

					// A null response skips both branches; ocrFront keeps its earlier value, no
					// popup is shown, and that value alone decides whether the back camera opens.
					if (response != null)
					{
						// The read is accepted only when both the name and the elector key are
						// non-empty. A null Nombre or ClaveElector throws here and is handled by
						// the catch, which clears ocrFront.
						if (!response.Nombre.Equals("") && !response.ClaveElector.Equals(""))
						{
							OnBoardingModel.Documentos ??= new DocumentosOnBoarding();
							OnBoardingModel.Documentos.IneFrontBytes = result.Image;
							ocrFront = true;

							OnBoardingModel.DatosPersonales ??= new DatosPersonalesOnBoarding();
							OnBoardingModel.DatosPersonales.Nombre = response.Nombre;
							OnBoardingModel.DatosPersonales.ApellidoPaterno = response.ApellidoPaterno;
							OnBoardingModel.DatosPersonales.ApellidoMaterno = response.ApellidoMaterno;
							OnBoardingModel.DatosPersonales.Curp = response.Curp;
							// A blank birth date leaves any FechaNacimiento already stored in the
							// model untouched instead of failing the parse.
							if (!string.IsNullOrWhiteSpace(response.FechaNacimiento))
							{
								OnBoardingModel.DatosPersonales.FechaNacimiento = DateTime.ParseExact(response.FechaNacimiento, "dd/MM/yyyy", CultureInfo.InvariantCulture);
							}
							OnBoardingModel.DatosPersonales.Genero = response.Sexo == "H" ? "M" : response.Sexo == "M" ? "F" : String.Empty;
							OnBoardingModel.DatosPersonales.NumIdentidicacion = response.ClaveElector;
							OnBoardingModel.DatosPersonales.LugarNacimiento = response.Pais;

							OnBoardingModel.DatosDomicilio ??= new DatosDomicilioOnBoarding();
							OnBoardingModel.DatosDomicilio.Calle = response.Calle;
							OnBoardingModel.DatosDomicilio.Colonia = response.Colonia;
							OnBoardingModel.DatosDomicilio.Municipio = response.AlcaldiaMunicipio;
							OnBoardingModel.DatosDomicilio.CodigoPostal = response.Cp;
							OnBoardingModel.DatosDomicilio.Estado = response.Estado;
							OnBoardingModel.DatosDomicilio.Pais = response.Pais;
						}
						else
						{
							ocrFront = false;
							await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error, parece que se tomaron de manera errónea los datos. Favor de volverlo a intentar"), true);
						}
					}
				}
				catch (Exception ex)
				{
					ocrFront = false;
					await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al con el ID seleccionado"), true);
				}

				// The back camera opens only after a successful front read. A failed front leaves
				// the user on this page, where Continue must be tapped again to restart from the
				// front.
				if (ocrFront)
				{
					// This is the back-side capture page, wired to IneBackPhotoTaked.
					var popup = new IneCameraPage(false);
					popup.OnPhotoResult += IneBackPhotoTaked;
					await Application.Current.MainPage.Navigation.PushModalAsync(popup);
				}
			});
		}

		private async void IneBackPhotoTaked(PhotoResultEventArgs result)
		{
			if (IsBusy)
				return;

			await IsBusyFor(async () =>
			{
				Application.Current.MainPage.Navigation.PopModalAsync();

				try
				{
					var response = await _onBoardingService.OcrIneBack(new OcrIneBackRequest { CredencialElectorBack = result.Image, IdCliente = Convert.ToInt32(OnBoardingModel.IdCliente) });

					if (response != null)
					{
						// The back read counts as valid when ClaveIdentificadorOcr is non-empty.
						// Documentos was created by the front handler, which had to succeed for
						// this page to be opened.
						if (!response.ClaveIdentificadorOcr.Equals(""))
						{
							OnBoardingModel.Documentos.IneBackBytes = result.Image;
							ocrBack = true;

							var navigationParameters = new Dictionary<string, object>()
							{
								{ "OnBoardingModel", OnBoardingModel }
							};

							// Upload needs both sides. Because ocrFront persists in the field, a
							// successful front from earlier in the flow still counts here.
							if (ocrFront && ocrBack)
							{
								UploadDocumentAsync(navigationParameters);
							}
						}
						else
						{
							ocrBack = false;
							var popup = new PopUpPage("Información", "Ocurrió un error, parece que se tomaron de manera errónea los datos. Favor de volverlo a intentar");
							await popupNavigation.PushAsync(popup, true);
							// Waits for the user to dismiss the error popup, then reopens the back
							// camera with this same handler, so the user retakes only the back
							// side.
							if (await popup.PopupClosedTask != null)
                            {
								if (!ocrBack)
                                {
									var pop = new IneCameraPage(false);
									pop.OnPhotoResult += IneBackPhotoTaked;
									await Application.Current.MainPage.Navigation.PushModalAsync(pop);
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					ocrBack = false;
					if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
					{
						await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error  con el ID seleccionado-"), true);
					}
					else
					{
						await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error  con el ID seleccionado"), true);
					}
				}
			});
		}
        #region Metodos
        /// <summary>
        /// Upload de documents
        /// </summary>
        async Task UploadDocumentAsync(Dictionary<string, object> parameters)
		{
			// Each non-null image in Documentos is uploaded in a fixed order: INE front (type
			// "1"), INE back (type "2"), passport ("1"), then migratory form ("1"). Images stored
			// by earlier handlers in the same model are included. The first failed upload shows a
			// popup and returns, which skips the remaining uploads and the client update.
			await IsBusyFor(async () =>
			{
				// Documentos is set by each photo handler before this runs.
				if (OnBoardingModel.Documentos.IneFrontBytes != null)
				{
					var documento = new RegistroDocumentoRequest
					{
						Documento = OnBoardingModel.Documentos.IneFrontBytes,
						IdCliente = OnBoardingModel.IdCliente,
						TipoDocumento = "1"
					};
					try
					{
						var result = await _registroService.RegistroDocumento(documento);
					}
					catch (Exception ex)
					{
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

				if (OnBoardingModel.Documentos.IneBackBytes != null)
				{
					var documento = new RegistroDocumentoRequest()
					{
						Documento = OnBoardingModel.Documentos.IneBackBytes,
						IdCliente = OnBoardingModel.IdCliente,
						TipoDocumento = "2"
					};
					try
					{
						var result = await _registroService.RegistroDocumento(documento);
					}
					catch (Exception ex)
					{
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

				if (OnBoardingModel.Documentos.PasaporteBytes != null)
				{
					var documento = new RegistroDocumentoRequest()
					{
						Documento = OnBoardingModel.Documentos.PasaporteBytes,
						IdCliente = OnBoardingModel.IdCliente,
						TipoDocumento = "1"
					};
					try
					{
						var result = await _registroService.RegistroDocumento(documento);
					}
					catch (Exception ex)
					{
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

				if (OnBoardingModel.Documentos.FormaMiggratoriaBytes != null)
				{
					var documento = new RegistroDocumentoRequest()
					{
						Documento = OnBoardingModel.Documentos.FormaMiggratoriaBytes,
						IdCliente = OnBoardingModel.IdCliente,
						TipoDocumento = "1"
					};
					try
					{
						var result = await _registroService.RegistroDocumento(documento);
					}
					catch (Exception ex)
					{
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

				// This point is reached only when every upload attempted above succeeded.
				UpdateDataAsync(parameters);
			});
		}
		/// <summary>
		/// Update to metodo RegistroCliente
		/// </summary>
		async Task UpdateDataAsync(Dictionary<string, object> parameters)
		{
			// Creates the registration request from IdCliente, the OCR birth date, the stored
			// email and the device id and model. The name, CURP and other text fields are sent as
			// empty strings, and the numeric flags are fixed values.
			await IsBusyFor(async () =>
			{
				var helper = new GetDeviceInfo();
				string dID = helper.GetDeviceId();

				string dModel = DeviceInfo.Model.ToString();
				
				var regsitroCliente = new RegistroClienteRequest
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
					CoincidenciaFacial = "",
					SinPassword = 2,
					OnboardingPantallaPendiente = 2,
					IdDispositivo = dID,
					DeviceModel = dModel,
					idNacionalidad = 0,
					idPais = 0,
					Nacionalidad = ""
				};

				try
				{
					var registroClienteRespone = await _registroService.RegistroCliente(regsitroCliente);
					if (registroClienteRespone.Error)
					{
						// A response flagged as an error shows the server message wrapped in
						// dashes and stops here, before navigation.
						await popupNavigation.PushAsync(new PopUpPage("Información", "-" + registroClienteRespone.Message + "-"), true);
						return;
					}
				}
				catch (Exception ex)
				{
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

				// Navigation happens only after a successful registration; the parameters still
				// carry OnBoardingModel under the key the selfie page expects.
				await Shell.Current.GoToAsync("SelfiePage", true, parameters);
			});
		}
        /// <summary>
        /// Take foto
        /// </summary>
		async Task<byte[]> TakePhoto()
		{
			if (MediaPicker.Default.IsCaptureSupported)
			{
				FileResult photo = await MediaPicker.Default.CapturePhotoAsync();
				if (photo != null)
				{
					using Stream sourceStream = await photo.OpenReadAsync();

						var memoryStream = new MemoryStream();
						sourceStream.CopyTo(memoryStream);

						return memoryStream.ToArray();
					
				}
				return null;
			}
			return null;
		}
		#endregion
	}
}
