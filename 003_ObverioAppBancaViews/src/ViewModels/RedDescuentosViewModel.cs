/*
 * Drives a discount-network screen. It loads categories, providers and nearby discounts for the
 * device's GPS position, and lets the user filter by category, subcategory, provider, merchant
 * name and radius, or pick a point on a map. Likes and dislikes are sent through
 * IDescuentoService. Each command returns at once while IsBusy is true and otherwise runs its work
 * through IsBusyFor. Categories and subcategories cascade: GetCategoriasAsync needs a selected
 * provider, and GetSubCategoriasAsync needs a selected category. Searches read the shared filter
 * properties and replace Descuentos, and service failures appear as information popups pushed
 * through IPopupNavigation.
 */
using CommunityToolkit.Mvvm.Input;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Categorias;
using Obverio.App.Banca.Models.Entities.DescuentosCategorias;
using Obverio.App.Banca.Models.Services.DescuentosCategorias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.Devices.Sensors;
using Mopups.Interfaces;
using System.Collections.ObjectModel;
using System.Windows.Input;
using static Obverio.App.Banca.Views.Views.MapPage;

namespace Obverio.App.Banca.Views.ViewModels
{
    public class RedDescuentosViewModel : ViewModelBase
    {
        private readonly IDescuentoService _descuentoService;
        /// <summary>
        /// Used to push the result and error popups, and in closePopUps to remove the topmost one.
        /// </summary>
        IPopupNavigation popupNavigation;

        public RedDescuentosViewModel(IPopupNavigation popupNavigation, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService, IDescuentoService descuentoService) : base(dialogService, navigationService, settingsService)
        {
            _descuentoService = descuentoService;

            Descuentos = new ObservableCollection<Descuento>();

            CategoriaList = new List<Categories>();
            // These are the radius choices passed as the distance argument of every search. Index
            // 3 makes 30, the largest of the four, the starting value.
            KmsRedonda = new List<int> { 5, 10, 20, 30 };
            KmsRedondaSeleccionado = KmsRedonda[3];

            // Each command wraps one private method below. Like and Dislike receive the bound
            // Descuento as their command parameter.
            RefreshCommand = new AsyncRelayCommand(RefreshAsync);
            LikeCommand = new AsyncRelayCommand<Descuento>(LikeAsync);
            DislikeCommand = new AsyncRelayCommand<Descuento>(DislikeAsync);
            OpenFilterCommand = new AsyncRelayCommand(OpenFilterAsync);
            OpenDescuentoCommand = new AsyncRelayCommand(OpenDescuentoAsync);
            SearchCommand = new AsyncRelayCommand(SearchAsync);
            CancelFilterCommand = new AsyncRelayCommand(CancelFilterAsync);
            OpenMapCommand = new AsyncRelayCommand(OpenMapAsync);
            GetCategoriasCommand = new AsyncRelayCommand(GetCategoriasAsync);
            GetSubCategoriasCommand = new AsyncRelayCommand(GetSubCategoriasAsync);

            this.popupNavigation = popupNavigation;
        }


        #region Propiedades

        /// <summary>
        /// Each search assigns a new collection here rather than editing the old one in place, so
        /// SetProperty raises a change notification for the whole new set.
        /// </summary>
        private ObservableCollection<Descuento> _descuentos;
        public ObservableCollection<Descuento> Descuentos
        {
            get => _descuentos;
            set => SetProperty(ref _descuentos, value);
        }

        private Descuento _topDescuento;
        public Descuento TopDescuento
        {
            get => _topDescuento;
            set
            {
                SetProperty(ref _topDescuento, value);

                // A null value clears HasDescuentos, but a non-null value leaves it unchanged. It
                // becomes true only through the search and load methods.
                if (value is null)
                {
                    HasDescuentos = false;
                }
            }
        }

        private Descuento _removedDescuento;

        private List<Categories> _categoriaList;

        public List<Categories> CategoriaList
        {
            get => _categoriaList;
            set => SetProperty(ref _categoriaList, value);
        }

        private Categories _categoria;

        public Categories Categoria
        {
            get => _categoria;
            set => SetProperty(ref _categoria, value);
        }

        private List<int> _kmsRedonda;
        public List<int> KmsRedonda
        {
            get => _kmsRedonda;
            set => SetProperty(ref _kmsRedonda, value);
        }

        private int _kmsRedondaSeleccionado;
        public int KmsRedondaSeleccionado
        {
            get => _kmsRedondaSeleccionado;
            set => SetProperty(ref _kmsRedondaSeleccionado, value);
        }

        private bool _isFloatingFilterOpen;
        public bool IsFloatingFilterOpen
        {
            get => _isFloatingFilterOpen;
            set => SetProperty(ref _isFloatingFilterOpen, value);
        }
        /// <summary>
        /// Set from Descuentos.Any() after each load. It is false after an empty result, and also
        /// whenever TopDescuento is set to null.
        /// </summary>
        private bool _hasDescuentos;
        public bool HasDescuentos
        {
            get => _hasDescuentos;
            set => SetProperty(ref _hasDescuentos, value);
        }

        private string _nombreComercio;

        public string NombreComercio
        {
            get => _nombreComercio;
            set => SetProperty(ref _nombreComercio, value);
        }

        private Location _location;

        public Location Location
        {
            get => _location;
            set => SetProperty(ref _location, value);
        }

        private List<Proveedor> _proveeedoresList;
        public List<Proveedor> ProveedoresList
        {
            get => _proveeedoresList;
            set => SetProperty(ref _proveeedoresList, value);
        }

        /// <summary>
        /// Null means no provider filter. SearchAsync then sends a null provider id, and
        /// GetCategoriasAsync must not run because it reads Tipo from this value directly.
        /// </summary>
        private Proveedor? _proveedorSeleccionado;
        public Proveedor? ProveedorSeleccionado
        {
            get => _proveedorSeleccionado;
            set => SetProperty(ref _proveedorSeleccionado, value);
        }

        private List<SubCategoria> _subCategoriasList;
        public List<SubCategoria> SubCategoriasList
        {
            get => _subCategoriasList;
            set => SetProperty(ref _subCategoriasList, value);
        }

        /// <summary>
        /// Null means no subcategory filter; OpenFilterAsync resets it to null each time the panel
        /// opens.
        /// </summary>
        private SubCategoria? _subCategoriaSeleccionada;
        public SubCategoria? SubCategoriaSeleccionada
        {
            get => _subCategoriaSeleccionada;
            set => SetProperty(ref _subCategoriaSeleccionada, value);
        }

        private bool _isCategoriasEnable;
        public bool IsCategoriasEnable
        {
            get => _isCategoriasEnable;
            set => SetProperty(ref _isCategoriasEnable, value);
        }

        private bool _isSubCategoriasEnable;
        public bool IsSubCategoriasEnable
        {
            get => _isSubCategoriasEnable;
            set => SetProperty(ref _isSubCategoriasEnable, value);
        }




        /// <summary>
        /// Removes the topmost popup, such as the information popup pushed after an empty search or
        /// a failed request.
        /// </summary>
        public async Task closePopUps()
        {
            await popupNavigation.PopAsync();
        }


        #endregion
        #region Commands

        public ICommand RefreshCommand { get; }
        public ICommand LikeCommand { get; }
        public ICommand DislikeCommand { get; }
        public ICommand OpenFilterCommand { get; }
        public ICommand OpenDescuentoCommand { get; }
        public ICommand SearchCommand { get; }
        public ICommand CancelFilterCommand { get; }
        public ICommand OpenMapCommand { get; }

        public ICommand GetCategoriasCommand { get; }
        public ICommand GetSubCategoriasCommand { get; }

        #endregion


        #region Metodos

        /// <summary>
        /// Loads the subcategories of the selected Categoria, whose id is read without a null
        /// check, so a category must be chosen first. An empty result disables the subcategory
        /// picker but leaves the previous SubCategoriasList in place.
        /// </summary>
        private async Task GetSubCategoriasAsync()
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(async () =>
            {
                var subCategorias = await _descuentoService.GetSubCategorias(Categoria.id);

                if (subCategorias.Count > 0)
                {
                    SubCategoriasList = subCategorias;
                    IsSubCategoriasEnable = true;
                }
                else
                {
                    IsSubCategoriasEnable = false;

                }



            });
        }

        /// <summary>
        /// Loads the categories for the selected provider, sending the provider's Tipo as a string.
        /// Both branches disable the subcategory picker, so a subcategory can only be loaded after
        /// a category from the new list is picked. An empty result keeps the old CategoriaList but
        /// disables its picker.
        /// </summary>
        private async Task GetCategoriasAsync()
        {
            if (IsBusy)
            { return; }
            await IsBusyFor(async () =>
            {
                var categoriasResponse = await _descuentoService.GetCategoriasAsync(ProveedorSeleccionado.Tipo.ToString());

                if (categoriasResponse.Count > 0)
                {
                    CategoriaList = categoriasResponse;
                    IsCategoriasEnable = true;
                    IsSubCategoriasEnable = false;
                }
                else
                {
                    IsCategoriasEnable = false;
                    IsSubCategoriasEnable = false;
                }

            });
        }

        /// <summary>
        /// Reads the current position and opens MapPage modally with those coordinates, which are
        /// (0, 0) when no fix is available. The search itself happens later, in
        /// MapPage_OnMapPageResult.
        /// </summary>
        private async Task OpenMapAsync()
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(async () =>
            {
                var currentLocation = await GetGpsLocation();

                var mapPage = new MapPage(new CoordinatesModel { Latitude = currentLocation.Item1, Longitude = currentLocation.Item2 });
                // The handler is attached to the new page instance each time the map is opened.
                mapPage.OnMapPageResult += MapPage_OnMapPageResult;

                await Shell.Current.Navigation.PushModalAsync(mapPage);

            });
        }


        /// <summary>
        /// Runs when the map page reports a chosen point. It closes the modal, then searches around
        /// that point instead of the GPS position, using the current category (0 when none) and
        /// radius. Unlike SearchAsync, it always replaces Descuentos, even with an empty result,
        /// and closes the filter panel. If IsBusy is true when the event arrives, it returns before
        /// closing the modal.
        /// </summary>
        private async void MapPage_OnMapPageResult(MapPageResultEventArgs result)
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(async () =>
            {
                await Shell.Current.Navigation.PopModalAsync();
                var idCategoria = Categoria?.id ?? 0;
                var descuentosResponse = await _descuentoService.SearchDescuentosAsync(result.Coordinates.Latitude, result.Coordinates.Longitude, idCategoria, KmsRedondaSeleccionado);
                Descuentos = new ObservableCollection<Descuento>(descuentosResponse);
                HasDescuentos = Descuentos.Any();
                IsFloatingFilterOpen = false;

            });
        }

        /// <summary>
        /// Only closes the floating panel. The filter values stay as they are until OpenFilterAsync
        /// resets them.
        /// </summary>
        private async Task CancelFilterAsync()
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(async () =>
            {
                IsFloatingFilterOpen = false;

            });
        }

        /// <summary>
        /// Busca descuentos a partir de un filtro
        /// </summary>
        /// <returns></returns>
        private async Task SearchAsync()
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(async () =>
            {
                // A null Categoria is sent as category 0, the same id the "Todas" entry from
                // RefreshAsync carries.
                var idCategoria = Categoria?.id ?? 0;

                var currentLocation = await GetGpsLocation();
                // Null when no provider is selected.
                var idProveedor = ProveedorSeleccionado?.Id.ToString();

                // An empty merchant name becomes null, which is the same value sent when no name
                // was ever entered.
                string nombreComercio = NombreComercio == string.Empty ? null : NombreComercio;
                // The subcategory filter sends the selected subcategory's own id.
                string subCategoria = SubCategoriaSeleccionada?.Id.ToString();
                var descuentosResponse = await _descuentoService.SearchDescuentosAsync(currentLocation.Item1, currentLocation.Item2, idCategoria, KmsRedondaSeleccionado, idProveedor, nombreComercio, subCategoria);

                // With no matches, the previous Descuentos and the open filter panel are kept and
                // only a popup is shown, so the user can change the filter and search again.
                if (descuentosResponse.Count > 0)
                {
                    Descuentos = new ObservableCollection<Descuento>(descuentosResponse);
                    HasDescuentos = Descuentos.Any();
                    IsFloatingFilterOpen = false;
                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "No se encontrarón coincidencias"));
                }

            });
        }

        /// <summary>
        /// Muestra el {TopDescuento}
        /// </summary>
        /// <returns></returns>
        private async Task OpenDescuentoAsync()
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(async () =>
            {
                // The discount is handed to the target page under the key "discount". The route
                // used is the RedDescuentoPage type name, and navigation runs without animation.
                var parameters = new Dictionary<string, object>
                {
                    { "discount", TopDescuento }
                };
                await Shell.Current.GoToAsync(nameof(RedDescuentoPage), false, parameters);
                // Holds the IsBusyFor block open for two seconds after the navigation call
                // returns.
                await Task.Delay(2000);

            });
        }

        /// <summary>
        /// Abre el filtro de descuentos
        /// </summary>
        /// <returns></returns>
        private async Task OpenFilterAsync()
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(async () =>
            {
                try
                {
                    // Every filter value is cleared before the panel shows, so each opening starts
                    // with no merchant name, provider, category or subcategory. Both pickers stay
                    // disabled until a provider is chosen. The selected radius keeps its last
                    // value.
                    NombreComercio = string.Empty;
                    IsCategoriasEnable = false;
                    IsSubCategoriasEnable = false;
                    ProveedorSeleccionado = null;
                    IsFloatingFilterOpen = true;
                    Categoria = null;
                    SubCategoriaSeleccionada = null;

                }
                catch (Exception ex)
                {
                    // Messages that contain "Obverio.ApiGateway" after the first character get
                    // the dash-wrapped text, so the two error sources can be told apart; a match
                    // at index 0 falls into the plain branch.
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));

                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"));
                    }
                }

            });
        }


        /// <summary>
        /// El cliente ya no desea ese descuento
        /// </summary>
        /// <param name="descuento"></param>
        /// <returns></returns>
        private async Task DislikeAsync(Descuento descuento)
        {
            // Dislike and Like both delegate to PostAccionAsync and differ only in the flag
            // passed. Neither one changes Descuentos or TopDescuento.
            if (IsBusy)
            { return; }

            await IsBusyFor(() => PostAccionAsync(descuento, false));
        }


        /// <summary>
        /// El cliente le da "like" al {descuento}
        /// </summary>
        /// <param name="descuento"></param>
        /// <returns></returns>
        private async Task LikeAsync(Descuento descuento)
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(() => PostAccionAsync(descuento, true));
        }

        /// <summary>
        /// Lleva al servidor el "like" ({gusta}) o el rechazo del cliente al {descuento}
        /// </summary>
        private async Task PostAccionAsync(Descuento descuento, bool gusta)
        {
            try
            {

                // The request combines the client id from SettingsService with the discount's own
                // fields. IdCategoria falls back to 0 when the discount has no category.
                var accionDescuento = new AccionDescuentoRequest
                {
                    IdCliente = SettingsService.IdUser,
                    ComercioDescuento = descuento.NombreComercio,
                    IdCategoria = descuento.IdCategoria.GetValueOrDefault(),
                    IdDescuento = descuento.Id,
                    IdProveedor = descuento.IdProveedor,
                    Like = gusta,
                };

                // Se lleva la like
                var like = await _descuentoService.PostAccion(accionDescuento);                    
            }
            catch (Exception ex)
            {
                // Failures are not rethrown, so LikeAsync and DislikeAsync only ever see the
                // popup, with the same message split as the other handlers.
                if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));

                }
                else
                {
                    await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"));
                }
            }
        }


        /// <summary>
        /// Refresca la lista de descuentos
        /// </summary>
        /// <returns></returns>
        private async Task RefreshAsync()
        {
            if (IsBusy)
            { return; }

            await IsBusyFor(async () =>
            {
                try
                {
                    CategoriaList = new List<Categories>();
                    var categoriasResponse = await _descuentoService.GetCategoriasAsync();
                    // A "Todas" entry with id 0 is inserted at the front and selected. Because the
                    // searches also send 0 when Categoria is null, choosing "Todas" and having no
                    // category give the same filter.
                    var categoriaSeleccion = new Categories
                    {
                        id = 0,
                        nombre = "Todas",
                    };
                    categoriasResponse.Insert(0, categoriaSeleccion);
                    CategoriaList = categoriasResponse;
                    Categoria = CategoriaList[0];

                    ProveedoresList = new List<Proveedor>();
                    // Providers are requested for SettingsService.IdUser, and the result replaces
                    // the list wholesale.
                    var proveedoresResponse = await _descuentoService.GetProveeedores(SettingsService.IdUser);
                    ProveedoresList = proveedoresResponse;

                    // Started without await, so this block ends right after starting it.
                    // BuscarDescuentosAsync waits out IsBusy itself and catches its own errors, so
                    // failures there do not reach this catch.
                    BuscarDescuentosAsync();

                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));

                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"));
                    }
                }
            });
        }

        /// <summary>
        /// Loads the default discount list around the GPS position for the current category and
        /// radius. While IsBusy is true, it waits 500 ms and calls itself again without awaiting,
        /// repeating until IsBusy is false, and only then loads. For example, a call made during a
        /// busy block retries every half second until that block has ended.
        /// </summary>
        private async Task BuscarDescuentosAsync()
        {

            if (IsBusy)
            {
                await Task.Delay(500);
                BuscarDescuentosAsync();
                return;
            }

            await IsBusyFor(async () =>
            {
                try
                {
                    var idCategoria = Categoria?.id ?? 0;

                    var currentLocation = await GetGpsLocation();
                    // Uses GetRedDescuentos instead of SearchDescuentosAsync, so no provider,
                    // merchant name or subcategory filter applies here. An empty result gives an
                    // empty collection and leaves HasDescuentos false.
                    var descuentosResponse = await _descuentoService.GetRedDescuentos(currentLocation.Item1, currentLocation.Item2, idCategoria, KmsRedondaSeleccionado);
                    Descuentos = new ObservableCollection<Descuento>(descuentosResponse);
                    HasDescuentos = Descuentos.Any();

                }
                catch (Exception ex)
                {
                    if (ex.Message.IndexOf("Obverio.ApiGateway") > 0)
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "-Ocurrió un error al obtener la información-"));

                    }
                    else
                    {
                        await popupNavigation.PushAsync(new PopUpPage("Información", "Ocurrió un error al obtener la información"));
                    }
                }
            });
        }

        /// <summary>
        /// Obtiene la ubicación actual
        /// </summary>
        /// <returns></returns>
        private async Task<Tuple<decimal, decimal>> GetGpsLocation()
        {
            try
            {
                // Permission is requested only when the current status is not already Granted. The
                // status returned by that request decides the branch below.
                var status = await Permissions.CheckStatusAsync<Permissions.LocationWhenInUse>();
                if (status != PermissionStatus.Granted)
                    status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();

                if (status == PermissionStatus.Granted)
                {
                    // Reads a single high-accuracy fix with no cancellation. A null result falls
                    // through to the (0, 0) return at the end.
                    Location getLocation = await Geolocation.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.High), CancellationToken.None).ConfigureAwait(false);

                    if (getLocation != null)
                    {
                        // Each coordinate goes from double to string to decimal. For example,
                        // latitude -34.6 becomes "-34.6" and then -34.6m.
                        var latitude = getLocation.Latitude.ToString();
                        var longitude = getLocation.Longitude.ToString();

                        return new Tuple<decimal, decimal>(decimal.Parse(latitude), decimal.Parse(longitude));
                    }
                }
                else
                {
                    return new Tuple<decimal, decimal>(decimal.Zero, decimal.Zero);
                }
            }
            catch (Exception ex)
            {
                // Feature-disabled and permission exceptions return (0, 0) here. Any other
                // exception leaves the catch block and reaches the final return, which gives the
                // same value.
                if (ex is Microsoft.Maui.ApplicationModel.FeatureNotEnabledException ||
                    ex is Microsoft.Maui.ApplicationModel.FeatureNotEnabledException ||
                    ex is Microsoft.Maui.ApplicationModel.PermissionException)
                {
                    return new Tuple<decimal, decimal>(decimal.Zero, decimal.Zero);
                }
            }
            // Every path except a successful fix ends with (0, 0): a denied permission, a null
            // location or any exception. The searches then run around that point.
            return new Tuple<decimal, decimal>(decimal.Zero, decimal.Zero);
        }

        #endregion

    }
}
