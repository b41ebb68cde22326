/*
 * Binds the page to a TrabajoViewModel, refreshes it on later appearances, closes its popups when
 * the page is hidden, hands tapped categories to the view model, and sizes the collection to the
 * page.
 */
using Obverio.App.Banca.Helpers;
using Obverio.App.Banca.Models.Entities.Trabajo;
using Obverio.App.Banca.Views.Models;
using Obverio.App.Banca.Views.ViewModels.Trabajo;
using Mopups .Services;

namespace Obverio.App.Banca.Views.Views.Trabajo;

public partial class TrabajoPage : ContentPageBase
{
    readonly TrabajoViewModel _viewModel;
    public TrabajoPage(TrabajoViewModel viewModel)
	{
        _viewModel = viewModel;
        // The binding context is set before InitializeComponent, so bindings built from the XAML
        // resolve against the view model.
        BindingContext = this._viewModel; 
        InitializeComponent();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // No refresh runs until the view model reports that it is initialized.
        if (_viewModel.IsInitialized)
        {
            _viewModel.RefreshCommand.Execute(null);
        }
    }

    private void TapGestureRecognizer_SelectedCategoria(object sender, TappedEventArgs e)
    {
        // A non-null context that is not a CategoriasRh makes the cast below throw.
        object Categoria = (sender as Element).BindingContext;

        if (Categoria != null)
        {
            _viewModel.SelectedCategoria = (CategoriasRh)Categoria;
        }
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // content page heightrequest
        collectionTrabajo.HeightRequest = height;
        // This runs on every size allocation, so the collection always matches the page's current
        // size.
        collectionTrabajo.WidthRequest = width;

    }
}
