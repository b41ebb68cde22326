/*
 * Shows a page of guarantor entries. On appearing, it runs the view model's load command and then
 * copies ListaAvales into stackAvales. On disappearing, it closes the view model's pop-ups.
 */
using Obverio.App.Banca.Views.ViewModels.Prestamo;
using Obverio.App.Banca.Views.Views.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Obverio.App.Banca.Views.Controls;

namespace Obverio.App.Banca.Views.Views.Prestamo;

public partial class AvalesPage : ContentPage
{
    public AvalesViewModel _viewModel;
    public AvalesPage(AvalesViewModel viewModel)
    {
        _viewModel = viewModel;
        this.BindingContext = _viewModel;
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
        // LoadStack runs as soon as Execute returns, so it shows whatever ListaAvales holds at
        // that moment.
        _viewModel.LoadAvalesCommand.Execute(null);
        LoadStack();
    }


    /// <summary>
    /// Clears stackAvales and then appends each item to it.
    /// </summary>
    public void LoadStack()
    {
        // Clearing first keeps each return to the page from adding the same items twice.
        stackAvales.Children.Clear();
        foreach (var x in _viewModel.ListaAvales)
        {
            stackAvales.Children.Add(x);
        }
    }


}
