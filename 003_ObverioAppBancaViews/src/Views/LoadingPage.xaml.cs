namespace Obverio.App.Banca.Views.Views;

/// <summary>
/// The shell item with the route "Loading": a plain wait screen shown while the navigation
/// service decides where the session starts.
/// </summary>
public partial class LoadingPage : ContentPage
{
    public LoadingPage()
    {
        InitializeComponent();
    }
}
