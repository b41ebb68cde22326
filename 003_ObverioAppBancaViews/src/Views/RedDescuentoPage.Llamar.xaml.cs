using Obverio.App.Banca.Models;
using Microsoft.Maui.ApplicationModel.Communication;

namespace Obverio.App.Banca.Views.Views;

public partial class RedDescuentoPage : ContentPage
{
	public RedDescuentoPage()
	{
		InitializeComponent();

	}

	private async void Button_OnClicked(object sender, EventArgs e)
	{
		// Every failure is caught here so that no exception escapes this async void event handler,
		// where it would be unobserved and could crash the app.
		try
		{
			PhoneDialer.Open("tel:1234567890");
		}
		catch (ArgumentNullException anEx)
		{
			// Number was null or white space
		}
		catch (FeatureNotSupportedException ex)
		{
			// Phone Dialer is not supported on this device.
		}
		catch (Exception ex)
		{
			// Other error has occurred.
		}
	}
}
