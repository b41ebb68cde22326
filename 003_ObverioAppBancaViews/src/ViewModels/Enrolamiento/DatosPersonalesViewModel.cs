/*
 * Drives the personal-data and address step of an onboarding flow. Shell hands in an
 * OnBoardingModel, and its setter fills the bindable fields. They come from the model itself, or
 * from the client record fetched by IdCliente when the model has no address. RefreshCommand loads
 * the nationality catalog and picks a country. A postal code of five or more characters looks up
 * state, municipality and neighborhoods, and the activity search queries the economic-activity
 * catalog as the filter text changes. ContinuarCommand resolves a federal-entity key and copies
 * the fields back into the model. It then registers the address and the client, and only if both
 * succeed navigates to ContrasenaPage carrying the same model. Most service calls run under the
 * base class's IsBusyFor and report failures through a popup rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities.Catalogs;
using Obverio.App.Banca.Models.Entities.Onboarding;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Catalogs.ActividadEconomica;
using Obverio.App.Banca.Models.Services.Catalogs.Pais;
using Obverio.App.Banca.Models.Services.Catalogs.PostalCode;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Mopups.Interfaces;
using SkiaSharp;

namespace Obverio.App.Banca.Views.ViewModels.Enrolamiento;

/// <summary>
/// The Shell query key "OnBoardingModel" maps to the property of the same name, so navigating here
/// with that parameter runs the setter below.
/// </summary>
[QueryProperty(nameof(OnBoardingModel), nameof(OnBoardingModel))]
public class DatosPersonalesViewModel : ViewModelBase
{
    private readonly IPaisService _paisService;
    private readonly IPostalCodeService _postalCodeService;
    private readonly IOnBoardingService _onBoardingService;
    private readonly IRegistroService _registroService;
    private readonly IActividadEconomicaService _actividadEconomicaService;
    /// <summary>
    /// This is the Mopups stack that every error popup in this class is pushed onto, and that
    /// closePopUps pops from.
    /// </summary>
    private IPopupNavigation popupNavigation;

    private OnBoardingModel _onBoardingModel;
    public OnBoardingModel OnBoardingModel
    {
        get => _onBoardingModel;
        // Assigns the model, then calls LoadDatosPersonales, so each incoming model immediately
        // repopulates the form. A null model leaves the fields as they are.
        set
        {
            SetProperty(ref _onBoardingModel, value);
            LoadDatosPersonales();
        }
    }

    private ObservableCollection<ActividadEconomicaResponse> _actividadesEconomicas;
    private ActividadEconomicaResponse _actividadEconomicaSeleccionada;

    private ObservableCollection<PaisResponse> _paises;
    public ObservableCollection<PaisResponse> Paises
    {
        get => _paises;
        set => SetProperty(ref _paises, value);
    }

    private ObservableCollection<EntidadFederativaResponse> _entidadFederativa;
    public ObservableCollection<EntidadFederativaResponse> EntidadFederativa
    {
        get => _entidadFederativa;
        set => SetProperty(ref _entidadFederativa, value);
    }

    private ObservableCollection<PaisNacionalidadResponse> _paisNacionalidad;
    public ObservableCollection<PaisNacionalidadResponse> PaisNacionalidad
    {
        get => _paisNacionalidad;
        set => SetProperty(ref _paisNacionalidad, value);
    }

    private PaisResponse _paisSeleccionado;
    private PaisNacionalidadResponse _paisNacionalidadSeleccionado;
    private EntidadFederativaResponse _entidadFederativaSeleccionado;

    public ObservableCollection<ActividadEconomicaResponse> ActividadesEconomicas
    {
        get => _actividadesEconomicas;
        set => SetProperty(ref _actividadesEconomicas, value);
    }

    public ActividadEconomicaResponse ActividadEconomicaSeleccionada
    {
        get => _actividadEconomicaSeleccionada;
        // Picking an activity closes the search panel and shows the selection. Setting it to null
        // hides the selection.
        set
        {
            SetProperty(ref _actividadEconomicaSeleccionada, value);
            if (IsOpenBuscadorActividad) IsOpenBuscadorActividad = false;
            IsVisibleActividadSeleccionada = value != null;
        }
    }

    public PaisResponse PaisSeleccionado
    {
        get => _paisSeleccionado;
        // This setter and the federal-entity setter also call ActualizarNacionalidad, which reads
        // only PaisNacionalidadSeleccionado, so they recompute the same values.
        set
        {
            SetProperty(ref _paisSeleccionado, value);
            ActualizarNacionalidad();
        }
    }

    public PaisNacionalidadResponse PaisNacionalidadSeleccionado
    {
        get => _paisNacionalidadSeleccionado;
        // Every change recomputes Nacionalidad, idNacionalidad and idPais, except while IsBusy is
        // set, when ActualizarNacionalidad returns early and the caller must set them itself, as
        // LoadData does.
        set
        {
            SetProperty(ref _paisNacionalidadSeleccionado, value);
            ActualizarNacionalidad();
        }
    }

    public EntidadFederativaResponse EntidadFederativaSeleccionado
    {
        get => _entidadFederativaSeleccionado;
        set
        {
            SetProperty(ref _entidadFederativaSeleccionado, value);
            ActualizarNacionalidad();
        }
    }

    private string _nombres;
    private string _aPaterno;
    private string _aMaterno;
    private DateTime _fechaNacimiento;
    private string _genero;
    private string _nacionalidad;
    /// <summary>
    /// Holds the key of the federal entity matched against Estado in Continuar. It is null when
    /// nothing matched, and it is stored into DatosPersonales.Entidad.
    /// </summary>
    private string entidadClave;
    private int? _idNacionalidad;
    private int _idPais;
    private string _curp;
    private string _noIdentificacion;
    private string _paisResidencia;
    private string _cp;
    private string _municipio;
    private string _estado;
    private ObservableCollection<string> _colonias;
    private string _colonia;
    private string _calle;
    private string _noExt;
    private string _noInt;
    private string _similitudFacial;
    private bool _isOpenBuscadorActividad;
    private string _filterText;
    private bool _isVisibleActividadSeleccionada;
    /// <summary>
    /// Holds the birth country from the InfoCliente response. LoadData falls back to it to pick the
    /// nationality entry when the model has no usable address country.
    /// </summary>
    private string countryBirth;

    public string Nombres
    {
        get => _nombres;
        set => SetProperty(ref _nombres, value);
    }

    public string APaterno
    {
        get => _aPaterno;
        set => SetProperty(ref _aPaterno, value);
    }

    public string AMaterno
    {
        get => _aMaterno;
        set => SetProperty(ref _aMaterno, value);
    }

    public DateTime FechaNacimiento
    {
        get => _fechaNacimiento;
        set => SetProperty(ref _fechaNacimiento, value);
    }

    public string Genero
    {
        get => _genero;
        set => SetProperty(ref _genero, value);
    }

    public string Nacionalidad
    {
        get => _nacionalidad;
        set => SetProperty(ref _nacionalidad, value);
    }
	
	 public int? idNacionalidad
	{
		get => _idNacionalidad;
        set => SetProperty(ref _idNacionalidad, value);
	}

	 public int idPais
	{
		get => _idPais;
        set => SetProperty(ref _idPais, value);
	}

	 private PaisResponse paisSeleccionado;
	 /// <summary>
	 /// Holds the raw lookup result inside LoadData before the México default is applied through
	 /// the public property.
	 /// </summary>
	 private PaisNacionalidadResponse paisNacionalidadSeleccionado;
	 private EntidadFederativaResponse entidadFederativaSeleccionado; 

     public string Curp
    {
        get => _curp;
        set => SetProperty(ref _curp, value);
    }

    public string NoIdentificacion
    {
        get => _noIdentificacion;
        set => SetProperty(ref _noIdentificacion, value);
    }

    public string PaisResidencia
    {
        get => _paisResidencia;
        set => SetProperty(ref _paisResidencia, value);
    }

    public string Cp
    {
        get => _cp;
        // Every assignment, including those made by LoadDatosPersonales and MostrarInfoCliente,
        // triggers BuscarCodigoPostal, which clears and refills Estado, Municipio and Colonias.
        set
        {
            SetProperty(ref _cp, value);
            BuscarCodigoPostal();
        }
    }

    public string Municipio
    {
        get => _municipio;
        set => SetProperty(ref _municipio, value);
    }

    public string Estado
    {
        get => _estado;
        set => SetProperty(ref _estado, value);
    }

    public ObservableCollection<string> Colonias
    {
        get => _colonias;
        set => SetProperty(ref _colonias, value);
    }

    public string Colonia
    {
        get => _colonia;
        set => SetProperty(ref _colonia, value);
    }

    public string Calle
    {
        get => _calle;
        set => SetProperty(ref _calle, value);
    }

    public string NoExt
    {
        get => _noExt;
        set => SetProperty(ref _noExt, value);
    }

    public string NoInt
    {
        get => _noInt;
        set => SetProperty(ref _noInt, value);
    }

    public string SimilitudFacial
    {
        get => _similitudFacial;
        set => SetProperty(ref _similitudFacial, value);
    }

    public bool IsOpenBuscadorActividad
    {
        get => _isOpenBuscadorActividad;
        set => SetProperty(ref _isOpenBuscadorActividad, value);
    }

    public string FilterText
    {
        get => _filterText;
        // Each change queries the activity catalog only while the search panel is open. Changes
        // made while it is closed only store the text.
        set
        {
            SetProperty(ref _filterText, value);
            if (IsOpenBuscadorActividad)
                BuscarActividad(value);
        }
    }

    public bool IsVisibleActividadSeleccionada
    {
        get => _isVisibleActividadSeleccionada;
        set => SetProperty(ref _isVisibleActividadSeleccionada, value);
    }

    public ICommand RefreshCommand { get; set; }
    public ICommand ContinuarCommand { get; set; }
    public ICommand BuscarCodigoPostalCommand { get; set; }
    public ICommand MostrarBuscadorActividadCommand { get; set; }

    public DatosPersonalesViewModel(
        IPopupNavigation popupNavigation,
        IDialogService dialogService,
        INavigationService navigationService,
        ISettingsService settingsService,
        IPaisService paisService,
        IPostalCodeService postalCodeService,
        IOnBoardingService onBoardingService,
        IActividadEconomicaService actividadEconomicaService,
        IRegistroService registroService
    ) : base(dialogService, navigationService, settingsService)
    {
        // The three collections created below start empty because LoadData and Continuar only ever
        // Add to them.
        _paisService = paisService;
        _postalCodeService = postalCodeService;
        _onBoardingService = onBoardingService;
        _actividadEconomicaService = actividadEconomicaService;
        _registroService = registroService;

        Paises = new ObservableCollection<PaisResponse>();
        PaisNacionalidad = new ObservableCollection<PaisNacionalidadResponse>();
        EntidadFederativa = new ObservableCollection<EntidadFederativaResponse>();

        RefreshCommand = new AsyncRelayCommand(LoadData);
        ContinuarCommand = new AsyncRelayCommand(Continuar);
        ActividadesEconomicas = new ObservableCollection<ActividadEconomicaResponse>();
        MostrarBuscadorActividadCommand = new AsyncRelayCommand(MostrarBuscadorActividad);
        this.popupNavigation = popupNavigation;
    }

    /// <summary>
    /// Removes the topmost popup from the Mopups stack.
    /// </summary>
    public async Task closePopUps()
    {
        await popupNavigation.PopAsync();
    }

    /// <summary>
    /// Set when the form was filled from the InfoCliente response, and cleared when it was filled
    /// from the model's address. LoadData's busy path uses it to rerun the postal-code lookup.
    /// </summary>
    bool getDataActived = false;

  /// <summary>
  /// Loads the nationality catalog, chooses the selected entry by country name, and then sets the
  /// nationality fields from the México entry.
  /// </summary>
  private async Task LoadData()
    {
        // While another busy operation runs, this waits 500 ms and starts LoadData again without
        // awaiting it. Then, if getDataActived is set, it runs the postal-code lookup for the Cp
        // assigned from the client record.
        if (IsBusy)
        {
            // Esperar a que la tarea actual se complete antes de recargar los datos
            await Task.Delay(500);
            LoadData();
            if (getDataActived)
            {
                BuscarCodigoPostal();
            }
            return; // Salir del método si ya estamos ocupados
        }

        await IsBusyFor(async () =>
        {
            try
            {
                var paisNacionalidades = await _paisService.PaisNacionalidadGetAsync();
                paisNacionalidades.ForEach(x => PaisNacionalidad.Add(x));
                // This is an exact, case-sensitive comparison; if no entry is spelled "México",
                // paisDefecto is null.
                var paisDefecto = paisNacionalidades.FirstOrDefault(x => x.Pais.Equals("México"));

                // Every load replaces Documentos with a fresh object, discarding any documents
                // already on the model.
                OnBoardingModel.Documentos = new DocumentosOnBoarding();

                // Verifica si OnBoardingModel.DatosDomicilio y su propiedad Pais están disponibles
                if (OnBoardingModel.DatosDomicilio != null && !OnBoardingModel.DatosDomicilio.Pais.Equals(""))
                {
                    // The comparison ignores surrounding spaces and case, so an address country of
                    // " MÉXICO " matches the entry "México".
                    this.paisNacionalidadSeleccionado = PaisNacionalidad.Any() ? PaisNacionalidad.FirstOrDefault(x => x.Pais.Trim().ToLower() == OnBoardingModel.DatosDomicilio.Pais.Trim().ToLower()) : null;
                }
                else{
                   // Used when there is no address or its country is empty; countryBirth is only
                   // filled by MostrarInfoCliente.
                   this.paisNacionalidadSeleccionado = PaisNacionalidad.Any() ? PaisNacionalidad.FirstOrDefault(x => x.Pais.Trim().ToLower() == countryBirth.Trim().ToLower()) : null; 
                }

                // Falls back to the México entry when no name matched. ActualizarNacionalidad
                // returns early while IsBusy is set, and the next three lines assign the fields
                // from the México entry in any case, overwriting whatever the setter computed.
                this.PaisNacionalidadSeleccionado = this.paisNacionalidadSeleccionado == null ? paisDefecto : this.paisNacionalidadSeleccionado;

                this.Nacionalidad = paisDefecto != null && !string.IsNullOrEmpty(paisDefecto.Nacionalidad) ? paisDefecto.Nacionalidad : string.Empty;
                // An IdNacionalidad of 0 becomes 1, and idPais stays 0 when the entry holds 0. For
                // example, an entry with IdNacionalidad 0 and idPais 5 gives idNacionalidad 1 and
                // idPais 5.
                this.idNacionalidad = paisDefecto != null && paisDefecto.IdNacionalidad == 0 ? (int?)1 : paisDefecto.IdNacionalidad;
                this.idPais = paisDefecto != null && paisDefecto.idPais != 0 ? paisDefecto.idPais : 0;

            }
            catch (Exception ex)
            {
                // A message containing "Obverio.ApiGateway" anywhere after its first character
                // gets the dash-wrapped text. Every catch in this class uses the same split.
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "-Ocurrió un error al obtener la información-"
                    ));
                }
                else{
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "Ocurrió un error al obtener la información"
                    ));
                }
            }
        });
    }


    /// <summary>
    /// Ignored while busy. Resolves the entity key, writes the whole form into the model, then
    /// hands off to AddAddressAsync.
    /// </summary>
    public async Task Continuar()
    {
        if (IsBusy) return;
        await IsBusyFor(async () =>
        {
            try
            {
                // An exact match wins; otherwise the first entity whose Destado contains Estado is
                // used. An empty Estado matches no entity by containment. A null Estado makes
                // Contains throw.
                var entidades = await _paisService.EntidadFederativaGetAsync();
                // Reset so that a key from an earlier attempt does not survive when nothing
                // matches now.
                this.entidadClave = null;
                entidades.ForEach(x =>{
                    EntidadFederativa.Add(x);
                    // With Estado "Nuevo" and an entity "Nuevo León", the containment branch takes
                    // the key from "Nuevo León". A later entity equal to "Nuevo" would still
                    // replace that key, because the exact-match branch does not check whether a
                    // key is already set.
                    if (x.Destado.Equals(this.Estado) || (this.Estado != string.Empty && this.entidadClave == null && x.Destado.Contains(this.Estado)))
                    {
                        this.entidadClave = x.ClaveEstado;
                        Console.WriteLine($"Nombre de la entidad federativa: {x.ClaveEstado} -> {idNacionalidad}");
                    }
                });

                // Creates the section when it is absent, so the assignments below have an object
                // to write into.
                if (OnBoardingModel.DatosPersonales == null)
                {
                    OnBoardingModel.DatosPersonales = new DatosPersonalesOnBoarding();
                }

                OnBoardingModel.DatosPersonales.Nombre = Nombres;
                OnBoardingModel.DatosPersonales.ApellidoPaterno = APaterno;
                OnBoardingModel.DatosPersonales.ApellidoMaterno = AMaterno;
                OnBoardingModel.DatosPersonales.FechaNacimiento = FechaNacimiento;
                OnBoardingModel.DatosPersonales.Genero = Genero;
                // This value is overwritten below by the selected entry's Nacionalidad unless that
                // is null.
                OnBoardingModel.DatosPersonales.Nacionalidad = Nacionalidad;
                OnBoardingModel.DatosPersonales.Curp = Curp;
                OnBoardingModel.DatosPersonales.NumIdentidicacion = NoIdentificacion;
                OnBoardingModel.DatosPersonales.LugarNacimiento = PaisResidencia;
                OnBoardingModel.DatosPersonales.SimilitudFacial = SimilitudFacial;
                OnBoardingModel.DatosPersonales.ActividadEconomica = ActividadEconomicaSeleccionada?.Actividad ?? string.Empty;
                // Requires a selected nationality entry. With none, the dereference throws and the
                // catch shows the processing popup.
                OnBoardingModel.DatosPersonales.IdPais = PaisNacionalidadSeleccionado.idPais;
                // The entry's own values win; the view-model values from ActualizarNacionalidad or
                // LoadData are used only when the entry's values are null.
                OnBoardingModel.DatosPersonales.IdNacionalidad = PaisNacionalidadSeleccionado.IdNacionalidad ?? idNacionalidad;
                OnBoardingModel.DatosPersonales.Nacionalidad = PaisNacionalidadSeleccionado.Nacionalidad ?? Nacionalidad;
                OnBoardingModel.DatosPersonales.Entidad = this.entidadClave;

                if (OnBoardingModel.DatosDomicilio == null)
                {
                    OnBoardingModel.DatosDomicilio = new DatosDomicilioOnBoarding();
                }

                OnBoardingModel.DatosDomicilio.CodigoPostal = Cp;
                OnBoardingModel.DatosDomicilio.Municipio = Municipio;
                OnBoardingModel.DatosDomicilio.Estado = Estado;
                OnBoardingModel.DatosDomicilio.Colonia = Colonia;
                OnBoardingModel.DatosDomicilio.Calle = Calle;
                OnBoardingModel.DatosDomicilio.NumExterior = NoExt;
                OnBoardingModel.DatosDomicilio.NumInterior = NoInt;
                OnBoardingModel.DatosDomicilio.Pais = PaisNacionalidadSeleccionado.Pais;

                // The same model instance travels to ContrasenaPage as a Shell query parameter
                // under the "OnBoardingModel" key.
                var newPatameters = new Dictionary<string, object>
                {
                    { nameof(OnBoardingModel), OnBoardingModel },
                };

                // Started without await, so the chain of address registration, client registration
                // and navigation continues after this lambda returns.
                AddAddressAsync(newPatameters, OnBoardingModel);
            }
            catch (Exception ex)
            {
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0){
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "-Ocurriós un error al procesar la información-"
                    ));
                }
                else{
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "Ocurriós un error al procesar la información"
                    ));
                }
            }
        });
    }

    private async Task GetEntityBirth(Dictionary<string,object> parameters, OnBoardingModel onBoardingModel, string estado){
        await IsBusyFor(async () =>
        {
            try
            {
                var entidades = await _paisService.EntidadFederativaGetAsync();
                entidades.ForEach(x =>
                {
                    EntidadFederativa.Add(x);
                    if (x.Destado.Contains(estado) || x.Destado.Equals(estado))
                    {
                        Console.WriteLine($"Nombre de la entidad federativa: {x.ClaveEstado} -> {idNacionalidad}");
                    }
                });
            }
            catch (Exception ex)
            {
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0){
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "-Ocurrió un error al procesar la información-"
                    ));
                }
                else{
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "Ocurrió un error al procesar la información"
                    ));
                }
            }
        });
    }

    /// <summary>
    /// Sends the address part of the model. On failure it shows a popup and returns, so the client
    /// is not registered and no navigation happens.
    /// </summary>
    private async Task AddAddressAsync(Dictionary<string, object> parameters, OnBoardingModel onBoardingModel)
    {
        await IsBusyFor(async () => {
            // Reads the OnBoardingModel property rather than the onBoardingModel argument;
            // Continuar passes the same instance for both. The interior number is not part of this
            // request.
            var newRequest = new RegistroDireccionRequest
            {
                IdCliente = OnBoardingModel.IdCliente,
                Calle = OnBoardingModel.DatosDomicilio.Calle,
                Colonia = OnBoardingModel.DatosDomicilio.Colonia,
                CodigoPostal = OnBoardingModel.DatosDomicilio.CodigoPostal,
                CalleNumero = OnBoardingModel.DatosDomicilio.NumExterior,
                CiudadEstado = OnBoardingModel.DatosDomicilio.Estado,
                DelegacionMunicipio = OnBoardingModel.DatosDomicilio.Municipio,
                TipoVivienda = "0",
            };

            try{
                await _registroService.RegistroDireccion(newRequest);
            }
            catch(Exception ex){
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0){
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "-Ocurrió un error al procesar la información-"
                    ));
                }
                else{
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "Ocurrió un error al procesar la información"
                    ));
                }
                return;
            }


            // Reached only when RegistroDireccion did not throw, and started without await.
            UpdateDataAsync(parameters, onBoardingModel);
        });
    }

    /// <summary>
    /// Registers the client with the personal data and device identity. It navigates to
    /// ContrasenaPage only if the call neither throws nor reports Error.
    /// </summary>
    private async Task UpdateDataAsync(Dictionary<string, object> parameters, OnBoardingModel onBoardingModel){
        await IsBusyFor(async () => {
            var id = new GetDeviceInfo().GetDeviceId();
            var DeviceModel = DeviceInfo.Model.ToString();

            // In this mapping, PaisNacimiento receives the federal-entity key from Continuar (null
            // when none matched), and EntidadNacimiento receives PaisResidencia. Email is read
            // from the model as is and is never set by this class.
            var newRequest = new RegistroClienteRequest
            {
                IdCliente = onBoardingModel.IdCliente,
                OnboardingCompleto = 0,
                Nombre = onBoardingModel.DatosPersonales.Nombre,
                ApellidoPaterno = onBoardingModel.DatosPersonales.ApellidoPaterno,
                ApellidoMaterno = onBoardingModel.DatosPersonales.ApellidoMaterno,
                FechaNacimiento = onBoardingModel.DatosPersonales.FechaNacimiento,
                Curp = onBoardingModel.DatosPersonales.Curp,
                Email = onBoardingModel.DatosPersonales.CorreoElectronico,
                Sexo = onBoardingModel.DatosPersonales.Genero,
                EntidadNacimiento = onBoardingModel.DatosPersonales.LugarNacimiento,
                PaisNacimiento = onBoardingModel.DatosPersonales.Entidad,
                Password = "",
                PasswordConfirm = "",
                Rfc = onBoardingModel.DatosPersonales.NumIdentidicacion,
                Actividad = onBoardingModel.DatosPersonales.ActividadEconomica,
                CoincidenciaFacial = onBoardingModel.DatosPersonales.SimilitudFacial.Replace("%", ""),
                SinPassword = 2,
                OnboardingPantallaPendiente = 4,
                IdDispositivo = id,
                DeviceModel = DeviceModel,
                idNacionalidad = onBoardingModel.DatosPersonales.IdNacionalidad,
                idPais = onBoardingModel.DatosPersonales.IdPais,
                Nacionalidad = "",
            };


            // SimilitudFacial has its percent sign stripped in the request above, so "87%" becomes
            // "87". A null SimilitudFacial makes that Replace throw before this try, outside these
            // catches.
            try{
                var response = await _registroService.RegistroCliente(newRequest);

                // Business errors come back in the response rather than as exceptions. The server
                // message is shown wrapped in dashes and navigation is skipped.
                if (response.Error)
                {
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "-" + response.Message + "-"
                    ));
                    return;
                }
            }
            catch(Exception ex){
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0){
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "-Ocurrió un error al procesar la información-"
                    ));
                }
                else{
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "Ocurrió un error al procesar la información"
                    ));
                }
                return;
            }
            await Shell.Current.GoToAsync(nameof(Views.Enrolamiento.ContrasenaPage), true, parameters);
        });
    }

    /// <summary>
    /// Declared async void, so callers such as the Cp setter cannot await it. Its body catches
    /// service failures itself.
    /// </summary>
    public async void BuscarCodigoPostal()
    {
        if (IsBusy) return;
        // Requires at least five characters: "0612" does nothing, while "06120" or anything longer
        // queries the service.
        if (string.IsNullOrEmpty(Cp) || Cp.Length < 5) return;

        await IsBusyFor(async () =>
        {
            try
            {
                // The fields are cleared before the call, so a failed or null lookup leaves
                // Estado, Municipio and Colonias empty.
                Colonias = new ObservableCollection<string>();
                Estado = string.Empty;
                Municipio = string.Empty;

                var codigoPostal = await _postalCodeService.PostalCodeGetAsync(Cp);

                if (codigoPostal != null)
                {
                    Estado = codigoPostal.Estado;
                    Municipio = codigoPostal.Municipio;
                    codigoPostal.Colonias.ForEach(x =>
                    {
                        Colonias.Add(x);
                    });
                    // Reselects the model's saved neighborhood, ignoring case, surrounding spaces
                    // and periods, so a saved "Col. Centro " matches "col centro". With no match
                    // or no saved address it yields null; with an empty list it yields an empty
                    // string.
                    Colonia = Colonias.Any() ? Colonias.FirstOrDefault(x => x.Trim().ToLower().Replace(".", "") == OnBoardingModel.DatosDomicilio?.Colonia?.Trim().ToLower().Replace(".", "")) : string.Empty;
                }
            }
            catch (Exception ex)
            {
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0){
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "-Ocurrió un error al obtener la información-"
                    ));
                }
                else{
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "Ocurrió un error al obtener la información"
                    ));
                }
            }
        });
    }

    /// <summary>
    /// Skipped while busy. An IdNacionalidad of 0 becomes 1, and a missing selection gives null;
    /// idPais is the entry's value or 0. So an entry with IdNacionalidad 0 and idPais 3 gives 1 and
    /// 3, and no selection gives null and 0.
    /// </summary>
    public void ActualizarNacionalidad()
    {
        if (IsBusy) return;
        Nacionalidad = PaisNacionalidadSeleccionado != null && !string.IsNullOrEmpty(PaisNacionalidadSeleccionado.Nacionalidad) ? PaisNacionalidadSeleccionado.Nacionalidad : string.Empty;
        idNacionalidad = PaisNacionalidadSeleccionado != null && PaisNacionalidadSeleccionado.IdNacionalidad == 0 ? 1 : PaisNacionalidadSeleccionado?.IdNacionalidad;
        idPais = PaisNacionalidadSeleccionado != null && PaisNacionalidadSeleccionado.idPais != 0 ? PaisNacionalidadSeleccionado.idPais : 0;
    }

    /// <summary>
    /// Declared async void with no await of its own. MostrarInfoCliente is started without await,
    /// so its fields arrive after this method returns.
    /// </summary>
    public async void LoadDatosPersonales()
    {
        if (OnBoardingModel == null) return;

        Nombres        = OnBoardingModel.DatosPersonales?.Nombre;
        APaterno       = OnBoardingModel.DatosPersonales?.ApellidoPaterno;
        AMaterno       = OnBoardingModel.DatosPersonales?.ApellidoMaterno;
        // Missing personal data defaults the birth date to today.
        FechaNacimiento= OnBoardingModel.DatosPersonales?.FechaNacimiento ?? DateTime.Today;
        Genero         = OnBoardingModel.DatosPersonales?.Genero;
        NoIdentificacion = OnBoardingModel.DatosPersonales?.NumIdentidicacion;
        // Matches only if the catalog is already loaded; while PaisNacionalidad is empty, the
        // selection becomes null.
        PaisNacionalidadSeleccionado = PaisNacionalidad != null && PaisNacionalidad.Any()
                                        ? PaisNacionalidad.FirstOrDefault(x => x.Pais.Trim().ToLower() == OnBoardingModel.DatosDomicilio.Pais.Trim().ToLower())
                                        : null;
        Curp              = OnBoardingModel.DatosPersonales?.Curp;
		SimilitudFacial   = OnBoardingModel.DatosPersonales.SimilitudFacial;

        // Si no hay datos de dirección, mostrar info del cliente. Si no, llenar campos de dirección.
        if (OnBoardingModel.DatosDomicilio == null)
        {
            MostrarInfoCliente();
        }
        else
        {
            // Cleared because these fields come from the model, not from the InfoCliente response.
            getDataActived = false;
            PaisResidencia= OnBoardingModel.DatosDomicilio?.Pais;
            Estado        = OnBoardingModel.DatosDomicilio?.Estado;
            Municipio     = OnBoardingModel.DatosDomicilio?.Municipio;
            PaisResidencia= OnBoardingModel.DatosDomicilio.Pais;
            // Colonias still holds the previous lookup at this point. The Cp assignment below runs
            // BuscarCodigoPostal, which reloads the list and reselects the neighborhood from the
            // model.
            Colonia       = Colonias != null && Colonias.Any()
                            ? Colonias.FirstOrDefault(x => x.Trim().ToLower().Replace(".", "") == (OnBoardingModel.DatosDomicilio?.Colonia?.Trim().ToLower().Replace(".", "") ?? string.Empty))
                            : string.Empty;
            // Assigned after Estado and Municipio, so a successful lookup replaces those two with
            // the service's values.
            Cp            = OnBoardingModel.DatosDomicilio?.CodigoPostal;
            NoExt         = OnBoardingModel.DatosDomicilio?.NumExterior;
            NoInt         = OnBoardingModel.DatosDomicilio?.NumInterior;
            Calle         = OnBoardingModel.DatosDomicilio?.Calle;
        }
    }
	/// <summary>
	/// Fills the form from the client record for IdCliente when the model has no address. There is
	/// no catch here, so a failed service call or a bad date propagates out of the IsBusyFor
	/// lambda.
	/// </summary>
	private async Task MostrarInfoCliente()
	{
		if (IsBusy) return;
		await IsBusyFor(async () =>
			{
				var response = await _onBoardingService.InfoCliente(OnBoardingModel.IdCliente);

				#region datos personales
					Nombres         = response.Nombre;
					APaterno        = response.ApellidoPaterno;
					AMaterno        = response.ApellidoMaterno;
					// The format is exactly "yyyyMMdd", so "19900215" parses to 15 February 1990;
					// any other shape throws FormatException.
					DateTime date   = DateTime.ParseExact(response.FechaNacimiento, "yyyyMMdd", null); 
					FechaNacimiento = date; 
					Genero          = response.Sexo;
					PaisNacionalidadSeleccionado = PaisNacionalidad != null && PaisNacionalidad.Any()
																? PaisNacionalidad.FirstOrDefault(x => x.Pais.Trim().ToLower() == OnBoardingModel.DatosDomicilio.Pais.Trim().ToLower())
																: null;
					Curp            = response.Curp;
					// PaisResidencia and Estado are both taken from CiudadEstado.
					PaisResidencia	= response.Direccion.CiudadEstado;
					Estado          = response.Direccion.CiudadEstado;
					Municipio       = response.Direccion.DelegacionMunicipio;
					PaisResidencia  = response.Direccion.CiudadEstado;
					// The "%" is appended for display, and UpdateDataAsync strips it again before
					// sending.
					SimilitudFacial = response.CoincidenciaFacial + "%"; 
				#endregion datos personales

				#region datos domicilio
					// The Cp setter runs BuscarCodigoPostal here, which returns at once if IsBusy
					// is set. LoadData's busy path reruns the lookup when getDataActived is true.
					Cp            = response.Direccion.CodigoPostal;
					NoExt         = response.Direccion.CalleNumero;
					NoInt         = response.Direccion.NumeroInterior;
					Calle         = response.Direccion.Calle;
					// LoadData uses this as the fallback for choosing the nationality entry.
					countryBirth  = response.PaisNacimiento;
				#endregion datos domicilio
				
				
				getDataActived = true;

                    // Colonias reflects whichever lookup last finished. It is compared against the
                    // response's neighborhood with the same normalization BuscarCodigoPostal uses.
                    Colonia       = Colonias != null && Colonias.Any()
                            ? Colonias.FirstOrDefault(x => x.Trim().ToLower().Replace(".", "") == (response.Direccion?.Colonia?.Trim().ToLower().Replace(".", "") ?? string.Empty))
                            : string.Empty;

			});
	}


    /// <summary>
    /// Ignored while busy. Resets the filter, loads the unfiltered results, waits 3000 ms, then
    /// opens the search panel.
    /// </summary>
    public async Task MostrarBuscadorActividad()
    {
        if (IsBusy) return;
        await IsBusyFor(async () =>
        {
            try
            {
                // If the panel is already open, this setter also searches, so the catalog is
                // queried twice.
                FilterText = string.Empty;
                // BuscarActividad is async void and not awaited. The delay below keeps the busy
                // scope open for 3 s before the panel is shown.
                BuscarActividad(FilterText);
                await Task.Delay(3000);
                IsOpenBuscadorActividad = true;
            }
            catch (Exception ex)
            {
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0){
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "-Ocurrió un error al obtener la información-"
                    ));
                }
                else{
                    await popupNavigation.PushAsync(new PopUpPage(
                        title: "Información",
                        message: "Ocurrió un error al obtener la información"
                    ));
                }
            }
        });
    }

    /// <summary>
    /// Replaces the result list before the call, so old results disappear at once. Results are
    /// appended to whichever collection ActividadesEconomicas holds when the call returns, and a
    /// null result leaves the list empty. It runs outside IsBusyFor and has no IsBusy guard, so it
    /// is never blocked by other operations.
    /// </summary>
    private async void BuscarActividad(string filter)
    {
        ActividadesEconomicas = new ObservableCollection<ActividadEconomicaResponse>();
        try
        {
            var actividadesEconomicas = await _actividadEconomicaService.GetAsync(1, 15, filter);

            actividadesEconomicas?.ForEach(x =>
            {
                ActividadesEconomicas.Add(x);
            });
        }
        catch (Exception ex)
        {
            if (ex.Message.IndexOf("Obverio.ApiGateway") > 0){
                await popupNavigation.PushAsync(new PopUpPage(
                    title: "Información",
                    message: "-Ocurrió un error al obtener la información-"
                ));
            }
            else{
                await popupNavigation.PushAsync(new PopUpPage(
                    title: "Información",
                    message: "Ocurrió un error al obtener la información"
                ));
            }
        }
    }
}
