/*
 * Receives the category from Shell navigation. DetalleCommand then asks IDescuentoService for that
 * category's discounts, passing the latitude and longitude strings stored in settings. The reply
 * fills Descuentos and Pins, one pin per discount in the same order. Running the command again
 * replaces both lists. A failed call shows a PopUpPage and leaves the earlier results in place.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using Mopups.Interfaces;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Entities.Categorias;
using Obverio.App.Banca.Models.Services.DescuentosCategorias;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.ViewModels.Base;
using Obverio.App.Banca.Views.Views.PopUps;

namespace Obverio.App.Banca.Views.ViewModels.Categorias;

/// <summary>
/// The discounts of one category ("Categoria") near the stored position, as a list and as pins
/// on the map.
/// </summary>
[QueryProperty(nameof(Categoria), "Categoria")]
public class DetalleCategoriaViewModel : ViewModelBase
{
    private readonly IDescuentoService _descuentoService;
    private IPopupNavigation popupNavigation;

    private Categories _categoria;
    public Categories Categoria
    {
        get => _categoria;
        set => SetProperty(ref _categoria, value);
    }

    private List<Descuento> _descuentos;
    public List<Descuento> Descuentos
    {
        get => _descuentos;
        set => SetProperty(ref _descuentos, value);
    }

    private List<Pin> _pins;
    public List<Pin> Pins
    {
        get => _pins;
        set => SetProperty(ref _pins, value);
    }

    private MapSpan _mapRegion;
    /// <summary>
    /// Centred on the stored position until the discounts arrive, then on the first of them.
    /// </summary>
    public MapSpan MapRegion
    {
        get => _mapRegion;
        set => SetProperty(ref _mapRegion, value);
    }

    public ICommand DetalleCommand { get; }

    public DetalleCategoriaViewModel(IPopupNavigation popupNavigation, IDescuentoService descuentoService, IDialogService dialogService, INavigationService navigationService, ISettingsService settingsService)
        : base(dialogService, navigationService, settingsService)
    {
        _descuentoService = descuentoService;
        this.popupNavigation = popupNavigation;
        DetalleCommand = new AsyncRelayCommand(DetalleAsync);
        // The TryParse results are not checked. A setting that fails to parse leaves its
        // coordinate at 0, so an empty Latitud centres the map on latitude 0.
        double.TryParse(SettingsService.Latitud, out var latitud);
        double.TryParse(SettingsService.Longitud, out var longitud);
        // Both spans are 0.05 degrees, which is about 5.5 km of latitude.
        MapRegion = new MapSpan(new Location(latitud, longitud), 0.05, 0.05);
    }

    public async Task closePopUps()
    {
        await popupNavigation.PopAsync();
    }

    private async Task DetalleAsync()
    {
        // Categoria arrives through the query parameter, and until it does the command does
        // nothing.
        if (IsBusy || Categoria == null) return;

        await IsBusyFor(async () =>
        {
            try
            {
                // The stored strings go to the service unparsed. A null reply becomes an empty
                // list, which clears Pins and Descuentos and leaves MapRegion where it was.
                var descuentos = await _descuentoService.GetCategoriaDetallesAsync(Categoria.id, SettingsService.Latitud, SettingsService.Longitud) ?? new List<Descuento>();

                // Each discount's Latitud and Longitud are cast to double for Location, and each
                // pin shows the shop's name and address.
                Pins = descuentos.Select(x => new Pin
                {
                    Label = x.NombreComercio,
                    Address = x.DireccionComercio,
                    Location = new Location((double)x.Latitud, (double)x.Longitud),
                    Type = PinType.Place
                }).ToList();
                Descuentos = descuentos;

                // For example, three discounts give three pins, and the map moves to the first pin
                // with the same 0.05-degree span.
                if (Pins.Count > 0)
                {
                    MapRegion = new MapSpan(Pins[0].Location, 0.05, 0.05);
                }
            }
            catch (Exception ex)
            {
                // As in CategoriasViewModel, the popup text depends on whether
                // "Obverio.ApiGateway" appears after the message's first character.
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
}
