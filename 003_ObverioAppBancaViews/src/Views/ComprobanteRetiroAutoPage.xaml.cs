/*
 * Binds the page to its view model and hides the Shell tab and navigation bars. Taps and the share
 * button hand work to the view model, sharing a captured image of the ShareContent view. Each size
 * change stores the main page width minus 32 in a static field.
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using Obverio.App.Banca.Helpers;
using Obverio.App.Banca.Views.ViewModels;
using Microsoft.Maui.ApplicationModel;

namespace Obverio.App.Banca.Views.Views;

public partial class ComprobanteRetiroAutoPage : ContentPage
{
    private readonly ComprobanteRetiroAutoViewModel _viewModel;
    
    /// <summary>
    /// Static, so every instance shares it; it stays 0 until the first size change.
    /// </summary>
    public static int widthText = 0;

    public ComprobanteRetiroAutoPage(ComprobanteRetiroAutoViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();

        SizeChanged += OnPageSizeChanged;

    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }
    private async void Button_Clicked(object sender, EventArgs e)
    {
        // The captured image goes unchanged to CompartirAsync.
        var image = await ShareContent.CaptureAsync();

        await _viewModel.CompartirAsync(image);
    }

    private void OnPageSizeChanged(object sender, EventArgs e)
    {
        var width = Application.Current.MainPage.Width;
        var height = Application.Current.MainPage.Height;

        // Convert.ToInt32 rounds rather than truncates, so a width of 390 gives 358.
        widthText = Convert.ToInt32(width - 32);
    }

    private void TapWhatsapp_Tapped(object sender, TappedEventArgs e)
    {
        _viewModel.WhatsappCommand.Execute(null);
    }

    private void TapTelefono_Tapped(object sender, TappedEventArgs e)
    {
        _viewModel.TelefonoCommand.Execute(null);
    }
}
