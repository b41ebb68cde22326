/*
 * Gives the injected ContrasenaViewModel to the page as binding context, then loads its XAML.
 */
using Obverio.App.Banca.Views.ViewModels.Enrolamiento;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class ContrasenaPage : ContentPage
{
    public ContrasenaPage(ContrasenaViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
