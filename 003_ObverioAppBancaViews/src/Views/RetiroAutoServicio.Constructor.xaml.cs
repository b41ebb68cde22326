/*
 * Builds the page's own view model, binds it, and hooks the page's close and appearing handlers to
 * its events.
 */
using CommunityToolkit.Maui.Behaviors;
using Obverio.App.Banca.ViewModels.ViewModels;
using Microsoft.Maui.Controls.PlatformConfiguration;

namespace Obverio.App.Banca.Views.Views;

public partial class RetiroAutoServicio : ContentPage
{
    public RetiroAutoServicio()
	{
		InitializeComponent();

		var viewModel = new RetiroAutoServicioViewModels();
		BindingContext = viewModel;

		// The view model now holds references to this page's handlers.
		viewModel.OnClosePageFromViewBase += this.ClosePage;
		viewModel.OnPageAppearingFromViewBase += this.AppearingPage;
	}
}
