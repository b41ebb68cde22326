/*
 * Code-behind for a MAUI content view whose content is defined in XAML.
 */
using Microsoft.Maui.Controls;

namespace Obverio.App.Banca.Views.Controls;

public partial class Loading : ContentView
{

    public Loading()
    {
        // Builds the view's child elements from its XAML markup.
        InitializeComponent();
    }
}
