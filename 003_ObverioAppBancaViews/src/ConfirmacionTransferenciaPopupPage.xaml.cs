/*
 * Builds the XAML-defined view; its click handler closes the topmost modal page on the app's main
 * navigation stack.
 */
using System.Diagnostics.CodeAnalysis;
using Obverio.App.Banca.Helpers;

namespace Obverio.App.Banca.Views;


public partial class ConfirmacionTransferenciaPopupPage
{
    public ConfirmacionTransferenciaPopupPage()
    {
        InitializeComponent();
    }

    private async void Button_OnClicked(object? sender, EventArgs e)
    {
        // Pops whichever modal is on top, which is this popup only when shown modally.
        await Application.Current.MainPage.Navigation.PopModalAsync();
    }
}
