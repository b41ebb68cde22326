using Obverio.App.Banca.Views.ViewModels.Enrolamiento;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class RegistroEmailTelefonoPage : ContentPage
{
    RegistroEmailTelefonoViewModel _viewModel;

    public RegistroEmailTelefonoPage(RegistroEmailTelefonoViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Loads the country codes and clears the form; the phone picker is empty until this runs.
        _viewModel.RefreshCommand.Execute(null);
    }
}
