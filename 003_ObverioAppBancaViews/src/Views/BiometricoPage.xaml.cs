/*
 * Hosts a page bound to an injected view model and has that view model close its popups whenever
 * the page disappears.
 */
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class BiometricoPage : ContentPage
{
    private readonly BiometricoViewModel _viewModel;
    public BiometricoPage(BiometricoViewModel viewModel)
	{
        _viewModel = viewModel;
		InitializeComponent();
        BindingContext = _viewModel;
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        // Runs after the base handler, on every disappearance of the page.
        _viewModel.closePopUps();
    }
}
