/*
 * Gives each benefits page instance its own view model, assigned before the XAML layout is loaded.
 */
using Obverio.App.Banca.Models.TL;
using Obverio.App.Banca.ViewModels;
using Microsoft.AppCenter.Analytics;

namespace Obverio.App.Banca.Views.Views;

public partial class BeneficiosEspecialesPage : ContentPageBase
{
	public BeneficiosEspecialesPage()
	{
		// Created per page, so separate page instances never share this view model.
		BindingContext = new BeneficiosEspecialesPageViewModel();
        InitializeComponent();
    }
}
