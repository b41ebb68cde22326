/*
 * Code-behind for a page bound to a BeneficioEspecialViewModel. The page sizes its collection to
 * the page and handles taps on Border items. Each handler reads the tapped item's
 * BeneficioEspecialCobertura from the Border's BindingContext. It then either dials or alerts on
 * the phone number, or passes the Url to the view model's command, and finally plays a fade as tap
 * feedback.
 */
using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Views.ViewModels;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Obverio.App.Banca.Views.Views;

public partial class BeneficioEspecialPage : ContentPageBase
{
	readonly BeneficioEspecialViewModel _viewModel;
	public BeneficioEspecialPage(BeneficioEspecialViewModel viewModel)
	{
		_viewModel = viewModel;
        // The binding context is assigned before InitializeComponent, so the XAML bindings attach
        // to the view model as they are created.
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
        // The collection is resized to the page's full allocation on every size change.
        collectionBeneficioEspecial.HeightRequest = height;
        collectionBeneficioEspecial.WidthRequest = width;
    }

    private async void Llamar_OnTapped(object sender, TappedEventArgs e)
    {
        var border = sender as Border;
        if (border is not null)
        {
            var coberturaBE = border.BindingContext as BeneficioEspecialCobertura;
            if(coberturaBE is not null)
            {
                // A null or empty phone number gets the alert; any other number goes on to the dialer.
                if(string.IsNullOrEmpty(coberturaBE.Telefono))
                {
					await Application.Current.MainPage.DisplayAlert("Error", "No se cuenta con un número de teléfono.", "Ok");
				}
                else
                {
                    PhoneDialer.Open(coberturaBE.Telefono);
                }
                
            }

            // The fade runs whenever the sender is a Border, even if no cobertura was found,
            // dimming to half opacity for 200 ms and back over another 200 ms.
            await border.FadeTo(0.5, 200);
            await border.FadeTo(1, 200);
        }
    }
    private async void AbrirEnlace_OnTapped(object sender, TappedEventArgs e)
    {
        var border = sender as Border;
        if (border is not null)
        {
            var coberturaBE = border.BindingContext as BeneficioEspecialCobertura;
            if (coberturaBE is not null)
            {
                // The command receives the item's Url as is.
                _viewModel.AbrirEnlaceCommand.Execute(coberturaBE.Url);
            }

            await border.FadeTo(0.5, 200);
            await border.FadeTo(1, 200);
        }
    }

}
