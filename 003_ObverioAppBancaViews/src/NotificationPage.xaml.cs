/*
 * Shows a list of notifications from an injected view model, which also serves as the page's
 * binding context. Each time the page appears it runs the view model's notifications command, and
 * tapping an item opens the detail page with that item passed as the "Notification" parameter.
 */
using Obverio.App.Banca.Views.Views;
namespace Obverio.App.Banca.Views;

public partial class NotificationPage : ContentPage
{
    public ViewModels.NotificacionViewModel _viewModel;
    
    public NotificationPage(ViewModels.NotificacionViewModel viewModel)
    {
        Shell.SetNavBarIsVisible(this, false);

        InitializeComponent();

        _viewModel = viewModel;
        BindingContext = _viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _viewModel.NotificationsCommand.Execute(null);
    }

    async void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        // The tapped element's binding context is the notification item bound to that row.
        var notification = (sender as Element).BindingContext;
        var navigationParameters = new Dictionary<string, object>
        {
            { "Notification", notification }
        };
        await Shell.Current.GoToAsync(nameof(NotificacionDetallePage), false, navigationParameters);
    }

    #region Vistas

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            collectionNotification.HeightRequest = height;
        }
        else if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            // iOS gets 50 units less than the page height, so a page 500 high gives the list 450.
            // Other platforms keep their earlier height request, while the width is set on every
            // platform.
            collectionNotification.HeightRequest = height - 50;
        }

        collectionNotification.WidthRequest = width;
    }

    #endregion
}
