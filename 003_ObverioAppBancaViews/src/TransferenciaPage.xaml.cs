/*
 * Code-behind for the transfer page: it binds the injected view model, hides the shell tab and
 * navigation bars, and sets the list templates in code. Each time the page appears it runs the
 * view model's permission check and refresh; on leaving it closes the view model's popups. Typing
 * in the amount entry is parsed into the view model's Monto, and leading zeros are removed from
 * the entry. The static widthText tracks the page width for use outside this instance.
 */
using Obverio.App.Banca.Views.Services;
using Obverio.App.Banca.Views.ViewModels;
using Obverio.App.Banca.Views.Controls;
using CommunityToolkit.Mvvm.Messaging;

namespace Obverio.App.Banca.Views;

public partial class TransferenciaPage : ContentPage
{
    TransferenciaViewModel _viewModel;
    /// <summary>
    /// Shared by all instances and rewritten on every size change as the main page width minus 32,
    /// so a 390-wide page gives 358.
    /// </summary>
    public static int widthText = 0;
	public TransferenciaPage(TransferenciaViewModel viewModel)
	{
		_viewModel = viewModel;
        this.BindingContext = _viewModel;
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetNavBarIsVisible(this, false);
        // The binding context is set first so XAML bindings resolve as the layout loads, and the
        // templates are assigned after this call because the named lists only exist once it has
        // run.
        InitializeComponent();
        // The contact tiles and the recipient rows are built in code (TransferenciaPage.Contactos and
        // TransferenciaPage.xaml.sg.cs).
        contactosList.ItemTemplate = CrearContactoTemplate();
        destinatariosList.ItemTemplate = new DataTemplate(new dj().LoadDataTemplate);
        this.SizeChanged += OnPageSizeChanged;
        EntryCantidad.TextChanged += CharOnTextChanged;
    }
    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    void TapGestureRecognizer_OnTapped(object sender, TappedEventArgs e)
    {
    }
    
    void Button_OnClicked(System.Object sender, System.EventArgs e)
    {
    }

    private async void BtnEnviarClicked(object? sender, EventArgs e)
    { 
        // Navigates relative to the current shell location by the registered route name.
        Shell.Current.GoToAsync("ComprobantePage");
    }

    private void BtnContinuarClicker(object? sender, EventArgs e)
    {
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (_viewModel != null)
        {
            // Runs on every appearance, so returning to the page re-checks and reloads.
            _viewModel.validatePermission();
            _viewModel.RefreshCommand.Execute(null);
        }
    }

    void OnPageSizeChanged(object sender, EventArgs e)
    {
        double width = Application.Current.MainPage.Width;
        double height = Application.Current.MainPage.Height;
        widthText = Convert.ToInt32(width - 32);
    }

    void CharOnTextChanged(object sender, EventArgs e)
    {
        // Senders that are not an OutlinedEntry are ignored.
        OutlinedEntry entry = sender as OutlinedEntry;

        if (entry != null)
        {
            string text = entry.Text;

            // Single-character or empty text is parsed directly without touching the entry.
            if (text.Length > 1)
            {
                if (text.StartsWith("0"))
                {
                    // The first character is dropped, so "007" becomes "07".
                    string value = entry.Text.Substring(1, entry.Text.Length - 1);
                    // A leading zero before a decimal point, as in "0.5", stays in the entry and
                    // only Monto is set; "0." alone sets Monto to 0.
                    if (value.StartsWith("."))
                    {
                        if (value.Substring(1, value.Length - 1).Length > 0)
                        {
                            decimal isDecimalValue = isDecimalInput(value);
                            if (isDecimalValue != -1)
                            {
                                _viewModel.Monto = isDecimalValue;
                            }
                            else
                            {
                                _viewModel.Monto = 0;
                            }

                        }
                        else
                        {
                            _viewModel.Monto = 0;
                        }
                    }
                    else
                    {
                        decimal isDecimalValue = isDecimalInput(value);
                        if (isDecimalValue != -1)
                        {
                            // Writing Text raises TextChanged again: the cleared text sets Monto
                            // to 0, then "7" is parsed directly as a single character. For "0a",
                            // parsing fails, so the entry is reset to "0".
                            entry.Text = "";
                            entry.Text = isDecimalValue.ToString();
                            _viewModel.Monto = isDecimalValue;
                        }
                        else
                        {
                            entry.Text = "";
                            entry.Text = "0";
                            _viewModel.Monto = 0;
                        }
                    }
                }
                else
                {
                    // For example, "12.5" sets Monto to 12.5, while "1a" leaves the text in place
                    // and sets Monto to 0.
                    decimal isDecimalValue = isDecimalInput(text);
                    if (isDecimalValue != -1)
                    {
                        _viewModel.Monto = isDecimalValue;
                    }
                    else
                    {
                        _viewModel.Monto = 0;
                    }
                }
            }
            else
            {
                decimal isDecimalValue = isDecimalInput(text);
                _viewModel.Monto = isDecimalValue != -1 ? isDecimalValue : 0;
            }


        }
    }

    /// <summary>
    /// Returns -1 when the input is empty or cannot be converted. Conversion follows the current
    /// culture's number format, and typing "-1" itself also ends as Monto 0.
    /// </summary>
    decimal isDecimalInput(string input)
    {
        if (input.Length > 0)
        {
            try
            {
                decimal value = Convert.ToDecimal(input);
                return value;
            }
            catch (Exception err)
            {

            }

        }
        return -1;
    }
}
