/*
 * Code-behind for a loan page. It binds the injected PrestamosViewModel, builds the account and
 * term list templates in code, and passes user gestures on to view-model commands and properties.
 * Each time the page appears it runs RefreshInfoCommand, and when the page is left it closes any
 * open popups. The amount slider snaps to the agreement's request multiple and runs the
 * calculator, as does a change of promotion. Choosing an agreement that has a single term selects
 * that term automatically.
 */
using Obverio.App.Banca.Models.Entities.Credito;
using Obverio.App.Banca.Views.ViewModels.Prestamo;
using System;
using System.Threading.Tasks;

namespace Obverio.App.Banca.Views.Views.Prestamo;

public partial class PrestamosPage : ContentPage
{
    public PrestamosViewModel _viewModel;
    public PrestamosPage(PrestamosViewModel viewModel)
	{
        _viewModel = viewModel;
        BindingContext = _viewModel;
        // InitializeComponent creates clabesList and plazosList, so their item templates can only
        // be assigned after it.
        InitializeComponent();
        // The account and term rows are built in code (PrestamosPage.CuentasClabe and PrestamosPage.Plazos).
        clabesList.ItemTemplate = CrearPlantillaCuentaClabe();
        plazosList.ItemTemplate = CreatePlazoTemplate();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _viewModel.RefreshInfoCommand.Execute(null);
    }
    
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    private void TapGestureRecognizer_SelectedClabe(object sender, TappedEventArgs e)
    {
        // The tapped element carries its row's item as BindingContext, and SelectedClabe is set
        // before ClabeCommand runs so the command reads the new choice.
        var selectedItem = (sender as Element).BindingContext;
        _viewModel.SelectedClabe = (ClabeInterbancaria)selectedItem;
        _viewModel.ClabeCommand.Execute(null);
    }
    private void TapGestureRecognizer_SelectedPlazo(object sender, TappedEventArgs e)
    {
        var selectedItem = (sender as Element).BindingContext;
        _viewModel.Plazo = (Plazo)selectedItem;
        _viewModel.PlazoPrestamo = _viewModel.Plazo.Promocion;
        _viewModel.IsPlazosPopupOpen = false;
    }

    private double previousValue;
    private void Slider_ValueChanged(object sender, ValueChangedEventArgs e)
    {
        try
        {
            double rawValue = e.NewValue;
            // Snaps to the nearest multiple. With MultiploSolicitud 500, a raw 1,240 gives 2.48,
            // which rounds to 2, so 1,000. Math.Round sends halves to the even number, so 1,250
            // also gives 1,000.
            double roundedValue = Math.Round((rawValue / (double)_viewModel.Convenio.MultiploSolicitud)) * (double)_viewModel.Convenio.MultiploSolicitud;

            // Set the new rounded value back to the Slider
            if (rawValue != roundedValue)
            {
                ((Slider)sender).Value = roundedValue;
            }

            // previousValue keeps the last raw value, so the calculator runs only when the value
            // actually changed. Assigning the rounded value raises this handler again with that
            // value.
            if (rawValue != previousValue)
            {
                _viewModel.CalculadoraCommand.Execute(null);
            }
            
            previousValue = rawValue;
        }
        catch (Exception)
        {
        }
    }

    private async void BorderlessPicker_SelectedIndexChanged(object sender, EventArgs e)
    {
        try
        {
            await Task.Run(() =>
            {
                if (_viewModel.Convenio != null)
                {
                    // A term is chosen for the user only when the agreement offers exactly one.
                    // Otherwise the current term is left as it is.
                    if (_viewModel.Convenio.Plazos.Count == 1)
                    {
                        _viewModel.Plazo = _viewModel.Convenio.Plazos[0];
                        _viewModel.PlazoPrestamo = _viewModel.Plazo.Promocion;
                    }
                }
            });
        }
        catch (Exception _)
        {
            Console.WriteLine("Error _ " + e?.ToString());
        }
    }

    private void Label_TappedConvenio(object sender, EventArgs e)
    {
        if (borderlessPickerNombreConvenio.IsFocused)
        {
            // Unfocusing and then focusing again reopens the picker even when it already has
            // focus.
            borderlessPickerNombreConvenio.Unfocus();
            borderlessPickerNombreConvenio.Focus();
        }
        else borderlessPickerNombreConvenio.Focus();
    }

    private void Label_TappedPromocion(object sender, EventArgs e)
    {
        if (borderlessPickerPromocion.IsFocused)
        {
            borderlessPickerPromocion.Unfocus();
            borderlessPickerPromocion.Focus();
        }
        else borderlessPickerPromocion.Focus();
    }

    private async void borderlessPickerPromocion_SelectedIndexChanged(object sender, EventArgs e)
    {
        _viewModel.CalculadoraCommand.Execute(null);
    }
}
