/*
 * Displays a receipt bound to the injected view model and refreshes it each time the page appears;
 * sharing turns transfer receipts into a PNG for the system share sheet and hands other receipts
 * to the view model's PDF command.
 */
#pragma warning disable CS0108
#pragma warning disable CS0114
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.ViewModels;
using Obverio.App.Banca.Views.Helpers;
using Microsoft.Maui.Graphics.Platform;
namespace Obverio.App.Banca.Views;

public partial class ComprobantePage : ContentPageBase
{
	private ComprobanteViewModel _viewModel;

	public ComprobantePage(ComprobanteViewModel viewModel)
	{
        _viewModel = viewModel;
        // Set before InitializeComponent so the XAML bindings resolve against the view model.
        BindingContext = _viewModel;
        Shell.SetTabBarIsVisible(this, false);
		Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();
    }

	protected override void OnAppearing()
	{
		base.OnAppearing();
		if(_viewModel != null)
		{
			_viewModel.RefreshCommand.Execute(null);
		}
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
       
    } 
	async void Button_Clicked(object sender, EventArgs e)
	{
        if (_viewModel.Comprobante.EsTransferencia){
			// Hidden while the page is drawn, and shown again only after the share request
			// completes.
			btnShare.IsVisible = false;
			var x = new ViewToImageEventArgs();
			OnDrawBitmap(this, x);
			// The file name is fixed, so each share overwrites the previous image.
			string localFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),"comprobante.png");
			File.WriteAllBytes(localFilePath, x.ImageTransfer);

			var imageShare = new ShareFileRequest
			{
				Title = "Comprobante",
				File = new ShareFile(localFilePath)
			};
			await Share.Default.RequestAsync(imageShare);
			btnShare.IsVisible = true;
        }
        else
        {
            _viewModel.SendComprobantePdfCommand.Execute(null);
        }
    }
}
