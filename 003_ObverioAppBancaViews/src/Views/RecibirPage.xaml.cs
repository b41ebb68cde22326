using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class RecibirPage : ContentPage
{
    private readonly RecibirViewModel _viewModel;

    public RecibirPage(RecibirViewModel viewModel)
    {
        _viewModel = viewModel;
        // CuentaViewModel sends the account under the "CuentaAhorro" query key, which the view
        // model takes as a query property.
        BindingContext = _viewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _viewModel.RefreshCommand.Execute(null);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }
}
