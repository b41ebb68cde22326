/*
 * Page bound to its injected RegistroViewModel, set as BindingContext before InitializeComponent
 * builds the XAML elements.
 */
using Obverio.App.Banca.Views.ViewModels.Enrolamiento;

namespace Obverio.App.Banca.Views.Views;

public partial class RegistroPage : ContentPage
{
    RegistroViewModel _viewModel;

    public RegistroPage(RegistroViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();
    }
}
