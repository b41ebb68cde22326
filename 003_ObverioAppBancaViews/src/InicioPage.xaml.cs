/*
 * Code-behind for the home page that binds it to an InicioViewModel and forwards most taps,
 * toggles and lifecycle events to that view model's commands and identity-check methods. The
 * constructor sets the binding context, hides the Shell nav bar, assigns item templates for two
 * collection views, and starts session expiry only when GlobalSetting.Logeado is true. OnAppearing
 * refreshes the data, and OnDisappearing closes popups and clears the security entries. A
 * page-level flag, isTapHandled, throttles taps on discount cards.
 */
using Obverio.App.Banca.Views.ViewModels;
using Plugin.Fingerprint;
using Obverio.App.Banca.Models.Entities;
using Obverio.App.Banca.Models.Services.Settings;
using Plugin.Fingerprint.Abstractions;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Models;
using Obverio.App.Banca.Models.Helpers;

namespace Obverio.App.Banca.Views;

public partial class InicioPage : ContentPageBase
{
    private readonly InicioViewModel _viewModel;
    /// <summary>
    /// Blocks repeated discount taps. It is set before the exit overlay opens and cleared one
    /// second after navigation is requested.
    /// </summary>
    bool isTapHandled = false;
    // Disable back button on this view
    protected override bool OnBackButtonPressed() => true;

    public InicioPage(InicioViewModel viewModel)
    {
        this._viewModel = viewModel;

        // Sets de BindingContext
        this.BindingContext = viewModel;

        // Set de la barra de navegación
        Shell.SetNavBarIsVisible(this, false);

        // Inicialización del XAML
        InitializeComponent();

        // The shortcut tiles and the discount cards are built in code (InicioPage.Atajos and
        // InicioPage.xaml.g.cs).
        collectionOpciones.ItemTemplate = new DataTemplate(new cq { parentValues = new object[] { this }, root = this }.LoadDataTemplate);
        // Both templates are assigned after InitializeComponent, because the named collection
        // views do not exist before it runs.
        collectionDescuentos.ItemTemplate = new DataTemplate(new cp { parentValues = new object[] { this }, root = this }.LoadDataTemplate);

        // Inicia expiracion de sesion
        if (GlobalSetting.Logeado)
        {
            Preferences.Set("SesionExpiradaBool", true);
            SessionExpiredManager.StartSessionExpire();
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        _viewModel.closePopUps();
        NipPopup.Close();
        FloatingView.Close();

        // Clearing the typed values keeps them from showing again when the page reappears.
        SecurityEntry.Text = string.Empty;
        SecurityEntry2.Text = string.Empty;
    }

    private async void TapCard_OnTapped(object sender, TappedEventArgs e)
    {
        var element = sender as Element;

        // The bound item is cast to CuentaAhorro, so a tapped element bound to any other type
        // throws InvalidCastException.
        var cardDataContext = element!.BindingContext;
        _viewModel.CuentaAhorroSelect = (CuentaAhorro)cardDataContext;

        _viewModel.ValidadIdentidadAsync();
    }

    private async void TapGesture_Discounts(object sender, TappedEventArgs e)
    {
        if (isTapHandled)
            return;

        isTapHandled = true;
        FloatingViewSaliendo.IsOpen = true;
        // The overlay stays open for the settings' SplashTime before the page navigates.
        await Task.Delay(_viewModel.SettingsService.SplashTime);
        FloatingViewSaliendo.IsOpen = false;

        var element = sender as Element;

        var cardDataContext = element!.BindingContext;

        // The tapped card's own binding context is passed to RedDescuentoPage under the key
        // "discount".
        IDictionary<string, object> navParam = new Dictionary<string, object> { { "discount", cardDataContext } };

        await Shell.Current.GoToAsync(nameof(RedDescuentoPage), false, navParam);

        // The callback returns false, so the timer fires once and re-enables discount taps.
        Device.StartTimer(TimeSpan.FromSeconds(1), () =>
        {
            isTapHandled = false;
            return false;
        });
    }

    private void Btn_Continuar_clicked(object sender, EventArgs e)
    {
        SecurityEntry.HideKeyboard();
        SecurityEntry2.HideKeyboard();
        SecurityEntryTransferValidation.HideKeyboard();
    }

    private void Button_OnClicked(object sender, EventArgs e)
    {
        PopupModal.IsVisible = false;
        Shell.SetTabBarIsVisible(this, true);
        _viewModel.NotificacionesCommand.Execute(null);

    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The support popup flag is reset before the refresh so the page never reappears with that
        // popup open.
        _viewModel.IsSoportePopupOpen = false;

        _viewModel.RefreshCommand.Execute(null);
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
        {
            // Only on iOS, the carousel is kept 40 units narrower than the page. For example, a
            // 390-wide page gives a 350-wide carousel.
            carouselCards.WidthRequest = width - 40;
        }

        base.OnSizeAllocated(width, height);
    }

    private void TapWhatsapp_Tapped(object sender, TappedEventArgs e)
    {
        _viewModel.WhatsappCommand.Execute(null);
    }

    private void TapTelefono_Tapped(object sender, TappedEventArgs e)
    {
        _viewModel.TelefonoCommand.Execute(null);
    }

    private void bloquearTarjetaTapped_Tapped(object sender, TappedEventArgs e)
    {
        _viewModel.ValidadIdentidadAsyncBloqueo();
    }
    
    private void SwBloquearTarjeta_Toggled(object sender, ToggledEventArgs e)
    {
        // Toggles raised while SettingInitialToggle is true are ignored, so they do not start the
        // block-card identity check.
        if (_viewModel.SettingInitialToggle)
            return;

        _viewModel.ValidadIdentidadAsyncBloqueo();
    }

    private void ImageButton_Clicked(object sender, EventArgs e)
    {
        _viewModel.ValidadIdentidadAsyncBloqueo();
    }
}
