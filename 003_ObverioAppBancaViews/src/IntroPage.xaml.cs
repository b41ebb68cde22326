/*
 * Intro page that keeps the injected view model and binds its XAML to it.
 */
using Obverio.App.Banca.Views.ViewModels;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Obverio.App.Banca.Views;

public partial class IntroPage : ContentPageBase
{
    private readonly IntroViewModel _viewModel;
    public IntroPage(IntroViewModel vm)
    {
        _viewModel = vm;

        // Assigned before InitializeComponent, so the bindings find the view model as soon as the
        // XAML elements are created.
        BindingContext = _viewModel;
        
        InitializeComponent();
    }
}
