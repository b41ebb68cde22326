using Obverio.App.Banca.Views.ViewModels;
using Obverio.App.Banca.Views.Views.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;

namespace Obverio.App.Banca.Views.Views;

public partial class RedDescuentoPage : ContentPage
{
  private readonly RedDescuentoViewModel _vm;
  public RedDescuentoPage(RedDescuentoViewModel vm)
  {
    _vm = vm;
    BindingContext = _vm;
    InitializeComponent();
  }
  protected override void OnNavigatedTo(NavigatedToEventArgs args)
  {
    base.OnNavigatedTo(args);
    ShowMap();
  }
  private async Task ShowMap()
  {
    await Task.Delay(500);
    var location = new Location((double)_vm.Descuento.Latitud, (double)_vm.Descuento.Longitud);
    var mapSpan = new MapSpan(location, 0.01, 0.01);
    maps.Pins.Add(new Microsoft.Maui.Controls.Maps.Pin { Label = "", Location = location });
    maps.MoveToRegion(mapSpan);
  }
  void click(object sender, EventArgs e)
  {
    _vm.Rate = (long)Calificacion.CurrentValue;
    _vm.SendRatingCommand.Execute(this);
  }
  private async void ToMap_OnTapped(object sender, TappedEventArgs e)
  {
    await Map.TryOpenAsync((double)_vm.Descuento.Latitud, (double)_vm.Descuento.Longitud);
  }
}
