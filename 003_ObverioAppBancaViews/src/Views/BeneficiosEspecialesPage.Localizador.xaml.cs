/*
 * Creates the page, taking its view model from the app's services as both binding context and
 * ViewModel.
 */
using Obverio.App.Banca.Services.Utilities;
using Obverio.App.Banca.ViewModels.ViewModels;
using Microsoft.Maui.Controls.Options;
using SkiaSharp.Extended.UI.Controls;

namespace Obverio.App.Banca.Views.Views;

public partial class BeneficiosEspecialesPage : ContentPageBase
{
	public BeneficiosEspecialesPage()
	{
		// Assigned before InitializeComponent so the XAML bindings already find their source while
		// the markup loads.
		this.BindingContext = this.ViewModel = AppUtils.Services!.GetService<BeneficiosEspecialesViewModel>()!;
		InitializeComponent();
	}
}
