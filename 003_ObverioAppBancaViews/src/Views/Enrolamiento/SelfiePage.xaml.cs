/*
 * Binds the page to the injected SelfieViewModel, then loads the markup it binds to.
 */
using Obverio.App.Banca.Views.ViewModels.Enrolamiento;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class SelfiePage : ContentPage
{
    public SelfiePage(SelfieViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
