/*
 * Bottom sheet whose XAML content binds to the PerfilViewModel instance supplied by its caller.
 */
using Obverio.App.Banca.Views.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace Obverio.App.Banca.Views.Views.BottomSheet
{
    public partial class TokenOtpSheet : The49.Maui.BottomSheet.BottomSheet
    {
        private PerfilViewModel _vm;
        public TokenOtpSheet(PerfilViewModel vm)
        {
            _vm = vm;
            InitializeComponent();
            // XAML bindings resolve against the caller's view model instance.
            BindingContext = _vm;
        }
    }
}
