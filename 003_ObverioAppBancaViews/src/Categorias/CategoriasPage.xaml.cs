/*
 * Binds to the injected categories view model, runs its load command each time the page appears,
 * closes its pop-ups on leaving, opens a tapped category's detail and sizes the category list to
 * the page.
 */
using System;
using Obverio.App.Banca.Views.ViewModels.Categorias;
using Microsoft.Maui.Controls;

namespace Obverio.App.Banca.Views.Categorias;

public partial class CategoriasPage : ContentPage
{
    public CategoriasViewModel _viewModel;

	public CategoriasPage(CategoriasViewModel viewModel)
	{
        _viewModel = viewModel;
        BindingContext = _viewModel;
        
		InitializeComponent();
	}

	protected override void OnAppearing() {
		base.OnAppearing();
        _viewModel.commandCategorias.Execute(null);
    }
    
    protected override void OnDisappearing() {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }
    private void TapGestureRecognizer_Tapped(object sender , TappedEventArgs e) {
        var tap = (sender as Microsoft.Maui.Controls.Element).BindingContext;
        // Categoria is set before the detail command runs, since the command acts on the selected
        // category.
        _viewModel.Categoria = (global::Obverio.App.Banca.Models.Entities.Categorias.Categories)tap;
        _viewModel.DetalleCategoriaCommand.Execute(null);
    }

    protected override void OnSizeAllocated(double width,double height) {
        // Height is rounded down to a multiple of 100, then 200 is removed, e.g. 745 gives 700,
        // then 500.
        double temp = Math.Floor(height/100) * 100;
        double height2 = temp - 200;
        base.OnSizeAllocated(width,height);
        collectionCategorias.WidthRequest = width;
        collectionCategorias.HeightRequest = height2;
    }
}
