/*
 * Binds the page to the injected TipoIDViewModel, then loads the markup it binds to.
 */
using Obverio.App.Banca.Views.ViewModels.Enrolamiento;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class TipoIDPage : ContentPage
{
    public TipoIDPage(TipoIDViewModel viewModel)
    {
        BindingContext = viewModel;
        InitializeComponent();
    }
}
