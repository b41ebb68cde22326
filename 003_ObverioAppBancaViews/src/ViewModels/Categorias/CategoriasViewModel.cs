/*
 * GetCategoriasAsync loads the categories through commandCategorias into _categorias.
 * CategoriaList is then derived from that full list each time it loads or Busqueda changes, so
 * filtering never calls the service again. Categoria holds the chosen item, and
 * DetalleCategoriaCommand passes it on as the "Categoria" query parameter. Both commands return at
 * once while IsBusy is set. A failed load shows a PopUpPage instead of throwing.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Mopups.Interfaces;
using Obverio.App.Banca.Models.Entities.Categorias;
using Obverio.App.Banca.Models.Services.DescuentosCategorias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;

namespace Obverio.App.Banca.Views.ViewModels.Categorias;

/// <summary>
/// The discount categories, filtered by name while the user types in Busqueda. Tapping one opens
/// its discounts on DetalleCategoriaPage.
/// </summary>
public class CategoriasViewModel : ViewModelBase
{
    private readonly IDescuentoService _descuentoService;
    private IPopupNavigation popupNavigation;
    /// <summary>
    /// Starts empty rather than null, so Filtrar can run from Busqueda's setter before any load.
    /// </summary>
    private List<Categories> _categorias = new();

    private List<Categories> _categoriaList;
    public List<Categories> CategoriaList
    {
        get => _categoriaList;
        set => SetProperty(ref _categoriaList, value);
    }

    private string _busqueda;
    public string Busqueda
    {
        get => _busqueda;
        set
        {
            // Filtrar runs on every assignment, even when SetProperty finds the value unchanged.
            SetProperty(ref _busqueda, value);
            Filtrar();
        }
    }

    public Categories Categoria { get; set; }

    public ICommand commandCategorias { get; }
    public ICommand DetalleCategoriaCommand { get; }

    public CategoriasViewModel(IPopupNavigation popupNavigation, IDescuentoService descuentoService, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService)
        : base(dialogService, navigationService, settingsService)
    {
        _descuentoService = descuentoService;
        this.popupNavigation = popupNavigation;
        commandCategorias = new AsyncRelayCommand(GetCategoriasAsync);
        DetalleCategoriaCommand = new AsyncRelayCommand(DetalleCategoriaAsync);
    }

    public async Task closePopUps()
    {
        await popupNavigation.PopAsync();
    }

    private async Task GetCategoriasAsync()
    {
        if (IsBusy) return;

        await IsBusyFor(async () =>
        {
            try
            {
                // A null reply becomes an empty list, which keeps Filtrar's Where from failing.
                _categorias = await _descuentoService.GetCategoriasAsync() ?? new List<Categories>();
                Filtrar();
            }
            catch (Exception ex)
            {
                // Messages containing "Obverio.ApiGateway" after their first character get the
                // dash-wrapped text. Every other failure gets the plain text.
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

    private void Filtrar()
    {
        // With a search term, this keeps the categories whose nombre contains the trimmed term,
        // ignoring case. For example, "  caf " keeps "Café Centro". A blank or whitespace-only
        // term shows the whole list.
        CategoriaList = string.IsNullOrWhiteSpace(Busqueda)
            ? _categorias
            : _categorias.Where(x => x.nombre != null && x.nombre.Contains(Busqueda.Trim(), StringComparison.CurrentCultureIgnoreCase)).ToList();
    }

    private async Task DetalleCategoriaAsync()
    {
        if (IsBusy || Categoria == null) return;

        await IsBusyFor(async () =>
        {
            // The key "Categoria" must match the QueryProperty on DetalleCategoriaViewModel, which
            // receives this object.
            var parameters = new Dictionary<string, object> { { "Categoria", Categoria } };
            await Shell.Current.GoToAsync("DetalleCategoriaPage", true, parameters);
        });
    }
}
