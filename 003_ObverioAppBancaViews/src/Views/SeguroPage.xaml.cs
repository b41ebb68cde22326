/*
 * Shows a page bound to an injected SeguroViewModel, where each tappable Border is bound to a
 * SeguroCobertura item. Tapping one either opens the phone dialer with the item's Telefono or
 * hands its Url to the view model's AbrirEnlaceCommand, then briefly dims the border as feedback.
 */
using System.Diagnostics.CodeAnalysis;
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Views.ViewModels;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Obverio.App.Banca.Views.Views;

public partial class SeguroPage : ContentPageBase
{
    private readonly SeguroViewModel _viewModel;
    public SeguroPage(SeguroViewModel viewModel)
    {
        _viewModel = viewModel;
        // Set before InitializeComponent so the XAML bindings resolve against this view model as
        // soon as they are created.
        BindingContext = _viewModel;
        
        InitializeComponent();
    }

    #region Override OnAppearing - OnSizeAllocated
        
    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
    }
        
    #endregion

    private async void Llamar_OnTapped(object? sender, TappedEventArgs e)
    {
        if (sender is Border { } border)
        {
            if (border.BindingContext is SeguroCobertura cobertura)
            {
                PhoneDialer.Open(cobertura.Telefono);
            }
            // Fades to half opacity and back, 200 ms each way, and runs even when the border's
            // context is not a SeguroCobertura.
            await border.FadeTo(0.5, 200);
            await border.FadeTo(1, 200);
        }
    }
    
    private async void AbrirEnlace_OnTapped(object? sender, TappedEventArgs e)
    {
        if (sender is Border { } border)
        {
            if (border.BindingContext is SeguroCobertura cobertura)
            {
                // Opening the link is left to the view model's command, which receives only the
                // Url string.
                _viewModel.AbrirEnlaceCommand.Execute(cobertura.Url);
            }
            await border.FadeTo(0.5, 200);
            await border.FadeTo(1, 200);
        }
    }
}
