namespace Obverio.App.Banca.Views.Enrolamiento;

/// <summary>
/// End of enrolment. Reached with a push (ContrasenaViewModel) or by its route
/// (FormularioMembresiaViewModel); the user goes on to sign in.
/// </summary>
public partial class BienvenidoPage : ContentPage
{
    public BienvenidoPage()
    {
        InitializeComponent();
    }

    private async void IniciaSesion_Clicked(object sender, EventArgs e)
    {
        await Shell.Current.GoToAsync("//Login");
    }
}
