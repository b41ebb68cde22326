/*
 * Code-behind for an account page in a .NET MAUI Shell app. The constructor hides the Shell bars,
 * binds the injected CuentaViewModel, and then builds the card, action and movement templates in
 * code. Each time the page appears the view model refreshes, and its popups close when the page
 * disappears. Tap handlers either run view-model commands or navigate through Shell with a
 * parameter dictionary. The service-payment tap first asks the app-version service whether
 * payments are enabled, then either navigates or shows the server's message in a popup.
 */
using System.Collections.Generic;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Services.VersionesApp;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.ViewModels;
using Obverio.App.Banca.Views.Views.Controls;
using Obverio.App.Banca.Views.Views.PopUps;
using Microsoft.Maui.Devices;
using Mopups.Services;

namespace Obverio.App.Banca.Views;

public partial class CuentaPage : ContentPage
{
    private readonly CuentaViewModel _vm;
    /// <summary>
    /// Blocks repeated taps in ComprobanteMovimiento_OnTapped until one second after navigation
    /// starts.
    /// </summary>
    bool isTapHandled;
    /// <summary>
    /// Set by validateEnabledServices and shown in the popup when payments are disabled.
    /// </summary>
    string msg;

    private readonly INewAppVersionService _newAppVersionService;
    public VersionAppResponse VersionAppResponse { get; private set; }

    public CuentaPage(CuentaViewModel vm, INewAppVersionService newAppVersionService)
    {
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);
        _vm = vm;
        BindingContext = _vm;

        _newAppVersionService = newAppVersionService; 

        // Must run before the template setup below, because carouselCards, accionesView and
        // movimientosList only exist once the XAML has loaded.
        InitializeComponent();

        // The card, action tiles and movement views are built in code (CuentaPage.Tarjeta/.Acciones/.Movimientos).
        carouselCards.ItemTemplate = new DataTemplate(CrearPlantillaTarjeta);
        accionesView.Content = (View)CreateAccionesTemplate().CreateContent();
        BindableLayout.SetItemTemplate(movimientosList, new DataTemplate(CreateMovimientoTemplate));

        carouselCards.ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepItemsInView;
    }

    private async Task<bool> validateEnabledServices()
    {
        // The response is fetched again on every tap; pagoServicio.habilitado decides the result,
        // and its mensaje is kept for the popup.
        VersionAppResponse = await _newAppVersionService.GetVersionAppAsync();
        
        bool enableWS = VersionAppResponse.pagoServicio.habilitado;

        msg = VersionAppResponse.pagoServicio.mensaje;

        return enableWS.Equals(true) ? true : false;
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            carouselCards.HeightRequest = 270;
            gridCards.HeightRequest = 270;
        }
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, so data reloads when the user comes back from pages opened
        // here.
        _vm.RefreshCommand.Execute(_vm);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _vm.closePopUps();
    }

    async void PagoServicios_OnTapped(object sender, TappedEventArgs e)
    {
        if (await validateEnabledServices())
        {
            var route = "ServiciosRecurrentesPage";
            var sendData = new Dictionary<string, object>() {
            {"account", _vm.CuentaAhorro },
            {"accounts", _vm.CuentasAhorro }
            };
            // The selected account and the full account list travel as Shell navigation parameters
            // under these keys.
            await Shell.Current.GoToAsync(route, false, sendData);
            _vm.IsFloatingOpen = false;
        }
        else
        {
            await MopupService.Instance.PushAsync(new PopUpPage("Información", msg));
        }
    }

    async void ComprobanteMovimiento_OnTapped(object sender, TappedEventArgs e)
    {
        if (!isTapHandled)
        {
            isTapHandled = true;
            var riff = sender as Element;
            // The movement's IdTransaccion comes from the BindingContext of the tapped element,
            // which is the item bound by the movement template.
            var context = riff.BindingContext;
            var route = "ComprobantePage";
            var sendData = new Dictionary<string, object>() {
                {"Comprobante", new ComprobanteModel{
                   IdCuenta = _vm.CuentaAhorro.IdCuentaAhorro,
                   IdTransaccion = (context as MovimientoItemList).IdTransaccion,
                   CuentaAhorro = _vm.CuentaAhorro
               }
             }
            };
            await Shell.Current.GoToAsync(route, false, sendData);
            _vm.IsFloatingOpen = false;
            
            // Returning false makes the timer fire only once, clearing the guard one second after
            // navigation.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                isTapHandled = false;
                return false;
            });
        }
    }

    void Btn_Continuar_clicked(System.Object sender, System.EventArgs e)
    {
    }

    private void scrollContent_Scrolled(object sender, ScrolledEventArgs e)
    {
        // A scroll offset of 0 means the content is back at the top, which triggers a refresh.
        if (e.ScrollY == 0)
        {
            _vm.RefreshCommand.Execute(null);
        }
    }

    void TapWhatsapp_Tapped(object sender, TappedEventArgs e)
    {
        _vm.WhatsappCommand.Execute(null);
    }

    void TapTelefono_Tapped(object sender, TappedEventArgs e)
    {
        _vm.TelefonoCommand.Execute(null);
    }

    void ImageButton_Clicked(object sender, EventArgs e)
    {
        _vm.ValidadIdentidadAsyncBloqueo();
    }
}
