/*
 * Code-behind for a modal popup that offers a fixed list of bank names. It closes by popping the
 * top modal page through a tap handler, a bindable command or a button, and the button then opens
 * a confirmation popup.
 */
using System.Collections.Generic;
using System.Windows.Input;

namespace Obverio.App.Banca.Views;

public partial class NuevaCuentaPopupPage
{
    private List<string> _bancos;

    public List<string> Bancos
    {
        get => _bancos;
        set
        {
            _bancos = value;
            OnParentChanged();
        }
    }

    public NuevaCuentaPopupPage()
    {
        InitializeComponent();
        var bancos = new List<string>()
        {
            "BBVA",
            "Banamex",
            "Santander",
            "HSBC",
            "Banco Azteca"
        };
        Bancos = bancos;
        // The list itself becomes the binding context, so XAML bindings resolve against the list
        // rather than against this page.
        BindingContext = Bancos;
        var tgr = new TapGestureRecognizer();
        tgr.Tapped += TgrCloseOnTapped;
    }
    
    async void TgrCloseOnTapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
    {
        await Application.Current.MainPage.Navigation.PopModalAsync();
    }

    public ICommand PopModelCommand
    {
        get
        {
            // Each read builds a new Command, and each one pops the top modal page.
            return new Command(async () =>
            {
                await Application.Current.MainPage.Navigation.PopModalAsync();
            });
        }
    }

    private async void Button_OnClicked(object sender, EventArgs e)
    {
        // Pops the top modal page first, so the confirmation popup takes its place instead of
        // stacking over it.
        await Application.Current.MainPage.Navigation.PopModalAsync();
        await Application.Current.MainPage.Navigation.PushModalAsync(new ConfirmacionTransferenciaPopupPage());
    }
}
