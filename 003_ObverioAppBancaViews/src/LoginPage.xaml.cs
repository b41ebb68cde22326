/*
 * Code-behind for a login page bound to LoginViewModel: it strips whitespace from the email entry
 * as the user types and moves focus to the password or SMS entry as the view model opens or closes
 * those panels. Each time the page appears it calls recuperaEmail, and it also checks permissions
 * and refreshes once the view model is initialized. A segmented switch toggles the email and phone
 * grids. On narrow displays the password and SMS grids drop their fixed width.
 */
using Obverio.App.Banca.Views.ViewModels;
using Microsoft.Maui.Layouts;
using System.Text.RegularExpressions;

namespace Obverio.App.Banca.Views;

public partial class LoginPage : ContentPageBase
{
    readonly LoginViewModel _viewModel;
    public LoginPage(LoginViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();

        EntryEmail.TextChanged += (sender, e) =>
        {
            string result = Regex.Replace(e.NewTextValue, @"\s", "");
            // Setting Text raises TextChanged again; this comparison makes that second pass a
            // no-op and ends the loop.
            if (result != e.NewTextValue)
            {
                EntryEmail.Text = result;
            }
        };

        _viewModel.PropertyChanged += OnPropertyChanged;

        ResizeGridPassword();
        ResizeGridSMS();
    }

    /// <summary>
    /// Método para poner el focus o remover el achivo del entry dependiente de su valor de property IsOpen
    /// </summary>
    /// <param name="sender">Objeto que llama al evento</param>
    /// <param name="e">Model de PropertyChangedEventArgs</param>
    private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        //Pantalla de contraseña
        if (e.PropertyName == nameof(LoginViewModel.IsOpenEnterPassword))
        {
            if (_viewModel.IsOpenEnterPassword)
            {
                PasswordEntry.SetFocus();
            }
            else
            {
                PasswordEntry.RemoveFocus();
            }
        }

        //Pantalla de codigo de validacion
        if (e.PropertyName == nameof(LoginViewModel.IsOpenEnterSMS))
        {
            if (_viewModel.IsOpenEnterSMS)
            {
                SMSEntry.SetFocus();
            }
            else
            {
                SMSEntry.RemoveFocus();
            }
        }
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        if (_viewModel.IsInitialized)
        {
            _viewModel.validatePermission();
            _viewModel.RefreshCommand.Execute(null);
        }
        _viewModel.recuperaEmail();
    }
    private void SegmentedSwitch_OnOptionChanged(object? sender, Controls.SegmentedChangedEventArgs args)
    {
        // Both entries are cleared first, so text typed in one mode is not carried into the other.
        EntryEmail.Text = "";
        EntryTelefono.Text = "";
        // Option 1 selects email and option 2 selects phone; any other number only clears the
        // entries.
        if (args.OptionSelectedNumber == 1)
        {
            GridEmail.IsVisible = true;
            GridTelefono.IsVisible = false;
            _viewModel.EmailSelection = true;
            _viewModel.recuperaEmail();
        }

        if (args.OptionSelectedNumber == 2)
        {
            GridEmail.IsVisible = false;
            GridTelefono.IsVisible = true;
            _viewModel.EmailSelection = false;
            _viewModel.recuperaPhone();
        }
    }
    private void ResizeGridPassword()
    {
        if (DeviceDisplay.MainDisplayInfo.Width <= 800)
        {
            // NaN unsets WidthRequest, so the grid sizes to its layout on displays 800 pixels wide
            // or less.
            GridPassword.WidthRequest = double.NaN;
        }
    }
    private void ResizeGridSMS()
    {
        if (DeviceDisplay.MainDisplayInfo.Width <= 800)
        {
            GridSMS.WidthRequest = double.NaN;
        }
    }
}
