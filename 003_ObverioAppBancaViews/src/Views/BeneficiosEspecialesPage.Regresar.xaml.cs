/*
 * Shows a page whose only coded behavior is returning to the previous Shell location when an image
 * is tapped.
 */
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Contracts;
using Obverio.App.Banca.Models;
using Obverio.App.Banca.ViewModels;
using Obverio.UI.Extensions;
using Obverio.UI.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Mopups.Pages;
using Mopups.Services;
using System;


namespace Obverio.App.Banca.Views.Views;

public partial class BeneficiosEspecialesPage : ContentPageBase
{
	public BeneficiosEspecialesPage()
	{
        InitializeComponent();
	}

	private async void ImagenAtras_Tapped(object sender, EventArgs e)
	{
		// The relative route ".." pops one navigation level, and true animates the transition.
		await Shell.Current.GoToAsync("..", true);
	}
}
