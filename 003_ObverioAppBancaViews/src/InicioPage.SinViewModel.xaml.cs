/*
 * Page code-behind whose constructor only builds the layout declared in its XAML.
 */
using Obverio.App.Banca.ViewModels;

namespace Obverio.App.Banca.Views;

public partial class InicioPage : ContentPageBase
{
	public InicioPage()
	{
		InitializeComponent();

	}
}
