/*
 * Shows a category's details, loading them through the view model when the page appears and
 * keeping the map centred on the view model's region as its properties change.
 */
using System.ComponentModel;

namespace Obverio.App.Banca.Views.Views.Categorias;

public partial class DetalleCategoriaPage : ContentPage
{
    ViewModels.Categorias.DetalleCategoriaViewModel _viewModel;
    public DetalleCategoriaPage(ViewModels.Categorias.DetalleCategoriaViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Runs the detail command before reading MapRegion for the map's first position.
        _viewModel.DetalleCommand.Execute(null);
        map.MoveToRegion(_viewModel.MapRegion);
        _viewModel.PropertyChanged += _viewModel_PropertyChanged;


    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Every property change, not only a change to MapRegion, moves the map again.
        map.MoveToRegion(_viewModel.MapRegion);

    }


    async void TapGesture_Discounts(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        // The tapped element's BindingContext is sent on to RedDescuentoPage under the key
        // "discount", with no animation.
        var discount = (sender as Element)!.BindingContext;

        var query = new Dictionary<string, object>
       {
           {"discount", discount }
       };
        await Shell.Current.GoToAsync("RedDescuentoPage", false, query);

    }
}
