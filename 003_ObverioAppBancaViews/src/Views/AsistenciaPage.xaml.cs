/*
 * A page that takes its view model through the constructor and binds to it; its two tap handlers
 * read a coverage item from the tapped Border and either dial its phone number or hand its URL to
 * the view model, then briefly fade the border as feedback.
 */
using System;
using Obverio.App.Banca.Views.ViewModels;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Obverio.App.Banca.Views.Views;

public partial class AsistenciaPage : ContentPageBase
{
    private readonly AsistenciaViewModel _viewModel;

    public AsistenciaPage(AsistenciaViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
    }

    private async void Llamar_OnTapped(object? sender, TappedEventArgs e)
    {
        if (sender is Border border)
        {
            // If the Border is bound to some other type, the cast yields null and no call is made,
            // but the fade still runs.
            var bondingContext = border.BindingContext as global::Obverio.App.Banca.Models.Entities.Membresias.AsistenciaCobertura;
            if (bondingContext != null)
            {
                PhoneDialer.Open(bondingContext.Telefono);
            }
            // The two 200 ms fades dim to half opacity and return to full, about 400 ms in all.
            await border.FadeTo(0.5, 200, null);
            await border.FadeTo(1d, 200, null);
        }
    }

    private async void AbrirEnlace_OnTapped(object? sender, TappedEventArgs e)
    {
        if (sender is Border border)
        {
            var bondingContext = border.BindingContext as global::Obverio.App.Banca.Models.Entities.Membresias.AsistenciaCobertura;
            if (bondingContext != null)
            {
                // Opening the link is left to the view model's command, which receives the raw Url
                // value.
                _viewModel.AbrirEnlaceCommand.Execute(bondingContext.Url);
            }
            await border.FadeTo(0.5, 200, null);
            await border.FadeTo(1d, 200, null);
        }
    }
}
