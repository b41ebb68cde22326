/*
 * Binds the page to the injected view model before the XAML loads, and copies its image path into
 * the image control each time the page appears.
 */
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class ImagePage : ContentPage
{
    public ImageViewModel _viewModel;

    public ImagePage(ImageViewModel viewModel)
    {
        _viewModel = viewModel;

        BindingContext = _viewModel;

        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        miImagen.Source = _viewModel.ImagePath;
    }}
