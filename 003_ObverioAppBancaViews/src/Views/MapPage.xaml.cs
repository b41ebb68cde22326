/*
 * Shows a map centred on the given coordinates with one pin, lets a tap move that pin, and raises
 * an event with the coordinates when the button is clicked. Taps overwrite the same
 * CoordinatesModel instance passed to the constructor, and that instance is what the event
 * carries, so subscribers get the last tapped position.
 */
using Obverio.App.Banca.Views.Models;
using Microsoft.Maui.Controls.Maps;

namespace Obverio.App.Banca.Views.Views;

public partial class MapPage : ContentPage
{
    private CoordinatesModel _coordinatesModel;

    public MapPage(CoordinatesModel coordinatesModel)
    {
        _coordinatesModel = coordinatesModel;
        
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        ShowMap();
    }

    /// <summary>
    /// OnAppearing calls this without awaiting it, so the half-second delay does not hold up the
    /// page appearing.
    /// </summary>
    private async Task ShowMap()
    {
        await Task.Delay(500);

        // The model holds decimals while Location takes doubles; map taps convert them back to
        // decimal.
        var location = new Microsoft.Maui.Devices.Sensors.Location((double)_coordinatesModel.Latitude, (double)_coordinatesModel.Longitude);
        var mapSpan = new Microsoft.Maui.Maps.MapSpan(location, 0.01, 0.01);

        Pin pin = new Pin
        {
            Label = "",
            Location = location
        };

        maps.Pins.Add(pin);
        maps.MoveToRegion(mapSpan);
    }

    private void maps_MapClicked(object sender, MapClickedEventArgs e)
    {
        var mapSpan = new Microsoft.Maui.Maps.MapSpan(e.Location, 0.01, 0.01);

        Pin pin = new Pin
        {
            Label = "",
            Location = e.Location
        };

        // Clearing first leaves only the newest pin, including removing the one ShowMap placed.
        maps.Pins.Clear();
        maps.Pins.Add(pin);
        maps.MoveToRegion(mapSpan);

        //Guardar ubicación
        _coordinatesModel.Latitude = (decimal)e.Location.Latitude;
        _coordinatesModel.Longitude = (decimal)e.Location.Longitude;
    }
    public event MapPageResultEventHandler OnMapPageResult;
    public delegate void MapPageResultEventHandler(MapPageResultEventArgs result);
    public class MapPageResultEventArgs : EventArgs
    {
        public CoordinatesModel Coordinates { get; set; }
        public MapPageResultEventArgs(CoordinatesModel coordinates) { Coordinates = coordinates; }
    }

    private async void Button_Clicked(object sender, EventArgs e)
    {
        if (_coordinatesModel != null)
        {
            await Task.Delay(600);
            // Nothing is raised when there is no subscriber.
            OnMapPageResult?.Invoke(new MapPageResultEventArgs(_coordinatesModel));
        }
    }
}
