/*
 * Bottom sheet whose XAML-defined content binds to the transfer view model given to its
 * constructor.
 */
using The49.Maui.BottomSheet;
using Obverio.App.Banca.Views.ViewModels;



namespace Obverio.App.Banca.Views.Views.BottomSheet;

public partial class NuevaTransferenciaSheet :The49.Maui.BottomSheet.BottomSheet
{
     TransferenciaViewModel _vm;
    public NuevaTransferenciaSheet(TransferenciaViewModel vm)
    {
        _vm = vm;
        InitializeComponent();

        // Set after InitializeComponent, so the loaded elements inherit this view model as their
        // binding source.
        BindingContext = _vm;
    }


}
