/*
 * Code-behind for a MAUI page that hides the Shell navigation bar, then builds its XAML-defined
 * layout.
 */
using CommunityToolkit.Maui.Views;
using Obverio.App.Banca.Models;
using SkiaSharp.Views.Maui.Controls.Hosting;
using System.Runtime.InteropServices.JavaScript;

namespace Obverio.App.Banca.Views;

public partial class PrestamoPage : ContentPage
{
	public PrestamoPage()
	{
        // Only this page loses the navigation bar.
        Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();
	}
}
