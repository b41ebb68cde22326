/*
 * Shows a popup whose button closes the current modal page and then sends Shell navigation to the
 * CuentaPage route.
 */
using Obverio.App.Banca.Views.Controls;

namespace Obverio.App.Banca.Views;

public partial class CuentaRedirectPopupPage : BasePopupPage
{
    public CuentaRedirectPopupPage()
    {
        InitializeComponent();
    }

    private async void Button_OnClicked(object sender, EventArgs e)
    {
        // The pop is awaited first, so the route change starts only after the popup has closed.
        await Application.Current.MainPage.Navigation.PopModalAsync();
        Shell.Current.GoToAsync("CuentaPage");
    }
}
