/*
 * Code-behind for a page of special benefits, coupons and a folio carousel, all bound to the
 * BeneficiosEspecialesViewModel passed to the constructor. Tap and click handlers read the tapped
 * element's BindingContext and store it as the view model's selection. Tapping a coupon opens a
 * floating panel and fills in its Ultimo_folio entries, a folio button swaps its download button
 * for the code image, and another button closes the panel.
 */
namespace Obverio.App.Banca.Views.Views;

using Obverio.App.Banca.Models.Entities.Membresias;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.ViewModels;

public partial class BeneficiosEspecialesPage : ContentPageBase
{
    private readonly BeneficiosEspecialesViewModel _viewModel;

    public BeneficiosEspecialesPage(BeneficiosEspecialesViewModel viewModel)
    {
        _viewModel = viewModel;
        // BindingContext is set before InitializeComponent, so the XAML bindings resolve against
        // the view model as soon as they are created.
        BindingContext = _viewModel;

        InitializeComponent();

        // The item views are built in code (.3, .5 and .7 pieces).
        collectionBeneficiosEspeciales.ItemTemplate = CreateBeneficioTemplate();
        collectionCupones.ItemTemplate = new DataTemplate(LoadBeneficioEspecialTemplate);
        carouselFolios.ItemTemplate = new DataTemplate(LoadDataTemplate);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        
    
        // The first appearance does no refresh here, but every later return to the page runs
        // RefreshCommand once IsInitialized is true.
        if (_viewModel.IsInitialized)
        {
            _viewModel.RefreshCommand.Execute(null);
        }
        

    }

    protected override void OnDisappearing(){
        base.OnDisappearing();

        _viewModel.closePopUps();
        _viewModel.StopTimer();
        
 

    }
    

    protected override void OnSizeAllocated(double width, double height)
    {

        // Rounds the height down to a multiple of 100 and subtracts 50, so a height of 734 gives
        // 700 - 50 = 650, which is only written to the console.
        double extendedHeihk = Math.Floor(height/100) * 100 - 50; 
        base.OnSizeAllocated(width, height);
        collectionBeneficiosEspeciales.WidthRequest = width;

        Console.WriteLine("Altura " + height + "\nRedondeado " + extendedHeihk);
        
    }

    void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
        var x = (sender as Element).BindingContext;
        if (x != null)
        {
            _viewModel.SelectedBeneficioEspecial = (BeneficioEspecial)x;
        }
    }

    void TapGestureRecognizer_Tapped_1(object sender, TappedEventArgs e)
    {
        var x = (sender as Element).BindingContext;
        if (x != null)
        {
            _viewModel.SelectedCupon = (Cupon)x;
            _viewModel.IsFloatingOpen = true;

            foreach (var item in _viewModel.SelectedCupon.Ultimo_folio)
            {
                
                // ParseExact throws FormatException unless Fecha_fin is exactly in yyyyMMdd form.
                // The null provider uses the current culture, which also names the month.
                DateTime fecha = DateTime.ParseExact(item.Fecha_fin, "yyyyMMdd", null);
                string fechaEncadenada = fecha.ToString("dd, MMMM, yyyy");

                item.Fecha_Convert = "Vigencia: "+fechaEncadenada;
                // Each folio copies the coupon's name, description and icon, and starts with the
                // download button shown and the code image hidden.
                item.Nombre        = _viewModel.SelectedCupon.Nombre;
                item.Descripcion   = _viewModel.SelectedCupon.Descripcion;
                item.Icono         = _viewModel.SelectedCupon.Imagen.Icono;
                item.SeeButtonDownloadImg = true;
                item.SeeImgCode = false;
                
                
            }
        }

       
    }

    void TapGestureRecognizer_Tapped_Redimir(object Sender, TappedEventArgs e){
        var y = (Sender as Element).BindingContext;
        if(y!=null)
        {
            _viewModel.SelectedCupon = (Cupon)y;

            _viewModel.RedimirAsync();

        }
    }
    
    void Button_Clicked(object sender, EventArgs e)
    {
        var x = (sender as Element).BindingContext;
        if (x != null)
        {
            UltimoFolio ult_folio = (UltimoFolio)x;
            int posicion = _viewModel.SelectedCupon.Ultimo_folio.IndexOf(ult_folio);
            _viewModel.SelectedCupon.Ultimo_folio[posicion].SeeButtonDownloadImg = false;
            _viewModel.SelectedCupon.Ultimo_folio[posicion].SeeImgCode = true;

            // Assigns the same coupon back to SelectedCupon so its setter runs again after the
            // flags were changed on the folio in place.
            _viewModel.SelectedCupon = _viewModel.SelectedCupon; 

            
        }
    }

    async void TapGestureRecognizer_Tapped_2(object Sender, TappedEventArgs e){
        var y = (Sender as Element).BindingContext;
        if(y!=null)
        {
            _viewModel.SelectedCupon = (Cupon)y;

            await Launcher.OpenAsync(_viewModel.SelectedCupon.Url);

        }
    }

      void Button_Clicked_1(object sender, EventArgs e)
    {
      
        // The folios keep the values written into them when the panel closes.
        _viewModel.IsFloatingOpen = false;

        
    }
}
