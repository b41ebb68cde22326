/*
 * Shows a bottom sheet whose XAML bindings read from the view model passed to its constructor.
 */
using Obverio.App.Banca.Views.ViewModels;
using The49.Maui.BottomSheet;

namespace Obverio.App.Banca.Views.Views.BottomSheet;
public partial class TransferenciasSheet : The49.Maui.BottomSheet.BottomSheet
{
    private TransferenciaViewModel _vm;
    public TransferenciasSheet(TransferenciaViewModel vm)
	{
        _vm = vm;
		InitializeComponent();
		// Set after InitializeComponent, so it applies to the controls the XAML has just created.
		BindingContext = _vm;
    }
}
