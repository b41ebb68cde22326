#if ANDROID
using Android.OS;
#endif
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Views.Controls;

using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views.Views;

public partial class RetiroAutoServicio : ContentPage
{
    #region "Variables"

    private RetiroAutoServicioViewModel _viewModel;
    public static int widthText = 0;

    #endregion

    #region "Contructos"

    public RetiroAutoServicio(RetiroAutoServicioViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetNavBarIsVisible(this, false);
        InitializeComponent();

        SizeChanged += OnPageSizeChanged;
        EntryImporte.TextChanged += TextChanged;
    }

    #endregion

    #region "Overrides"

    protected override void OnAppearing()
    {
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    #endregion

    #region "Metodos"

    private void TextChanged(object sender, EventArgs e)
    {
        // get your entry control
        OutlinedEntry entry = sender as OutlinedEntry;
        // if it is not null and text that we entered is not empty 
        if (entry != null && !string.IsNullOrEmpty(entry.Text))
        {
            changeColorInput(entry.Text);
            string input = entry.Text;

            // a leading zero is stripped; if parsing fails the value is -1
            if (input.StartsWith("0") && input.Length > 1) {
                string result = entry.Text.Substring(1, entry.Text.Length - 1);
                if (result.StartsWith("."))
                {
                    result = result.Substring(1, result.Length -1);
                    if (result.Length > 0)
                    {
                        decimal decimalValor = isDecimalInput(input.Substring(1, input.Length - 1));

                        if (decimalValor != -1) { 
                            _viewModel.Amount = decimalValor;

                        }
                    }
                  
                }
                else 
                {
                    decimal decimalValor = isDecimalInput(input.Substring(1, input.Length - 1));
                    if (decimalValor != -1)
                    {
                        entry.Text = "";
                        entry.Text = decimalValor.ToString();
                        _viewModel.Amount = decimalValor;

                    } else {
                        entry.Text = "";
                        entry.Text = "0";
                        _viewModel.Amount = 0m;

                    }

                } 

            }
            else
            {
                decimal valor = isDecimalInput(input);
                if (valor != -1)
                    _viewModel.Amount = valor;
            }

        }
        else if (entry != null)
        {
            changeColorInput(entry.Text);
            _viewModel.Amount = 0m;
        }

    }

    private void changeColorInput(string text)
    {

        if (!string.IsNullOrWhiteSpace(text) && isDecimalInput(text) > 6000)
        {
            EntryImporte.FocusedBorderColor = Color.FromArgb("#FFFF0000");
            ErrorMaximoPermitidoLabel.Text = "El monto no puede ser mayor a 6,000";
            ErrorMaximoPermitidoLabel.TextColor = Color.FromArgb("#FFFF0000");
            ErrorMaximoPermitidoLabel.IsVisible = true;
        } else {
            ErrorMaximoPermitidoLabel.IsVisible = false;
        }

    }

    private void OnPageSizeChanged(object sender, EventArgs e)
    {
        // Get the current window width and height
        var width = Application.Current.MainPage.Width;
        var height = Application.Current.MainPage.Height;
        widthText = Convert.ToInt32(width - 32);
    }

    private decimal isDecimalInput(string input)
    {
        decimal result;

        // Attempt to parse the decimal value and return it
        if (input.Length > 0) 
        {
            try
            {
                result = Convert.ToDecimal(input);
                return result;
            } catch (Exception) {
                // Not a valid decimal; fall through to -1
            }  
        }

        return -1;
    }

    #endregion

}
