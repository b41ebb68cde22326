/*
 * Page that binds to an injected view model, refreshes it when shown again, closes its popups when
 * left, sizes its collection view to the page, and passes tapped items to the view model as the
 * selection.
 */
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class AsistenciasPage : ContentPageBase
{
    private readonly AsistenciasViewModel _viewModel;
    public AsistenciasPage(AsistenciasViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();

    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Refresh is skipped until the view model reports it is initialized.
        if( _viewModel.IsInitialized )
            _viewModel.RefreshCommand.Execute( null );
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    protected override void OnSizeAllocated( double width, double height )
    {
        // Height is rounded down to whole hundreds, then 50 is taken off; for example, 437 gives
        // 400 and then 350.
        var tenWidth = Math.Floor(height / 100) * 100;
        tenWidth -= 50;
        base.OnSizeAllocated( width, height );

        collectionAsistencias.WidthRequest = width;
        collectionAsistencias.HeightRequest = tenWidth;
        Console.WriteLine("Altura " + height + "\nRedondeado " + tenWidth);
    }

    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        var context = (sender as Element).BindingContext;
        // Taps on an element with no binding context leave the selection unchanged.
        if( context != null ) _viewModel.SelectedAsistencia = (Asistencia)context;
    }
}
