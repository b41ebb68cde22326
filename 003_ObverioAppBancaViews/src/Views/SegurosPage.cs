/*
 * Hosts a page bound to an injected view model: it refreshes the data when the page reappears,
 * closes popups when it is hidden, stretches the collection to the page size, and stores the
 * tapped item as the current selection.
 */
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class SegurosPage : ContentPageBase
{
    private readonly SegurosViewModel _viewModel;

    public SegurosPage(SegurosViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Until the view model reports it is initialized, appearing triggers no refresh.
        if (_viewModel.IsInitialized)
        {
            _viewModel.RefreshCommand.Execute(null);
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);

        collectionSeguros.WidthRequest = width;
        collectionSeguros.HeightRequest = height;
    }

    void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        var selected = (sender as Element).BindingContext;

        if(selected is not null)
        {
            // The direct cast throws if the tapped element's binding context is not a Seguro.
            _viewModel.SelectedSeguro = (global::Obverio.App.Banca.Models.Entities.Membresias.Seguro)selected;
        }
    }

}
