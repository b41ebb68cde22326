/*
 * Binds the page to its view model, runs the view model's load command each time the page appears
 * and closes its pop-ups when it goes away, and writes radio-button choices back into the bound
 * question objects.
 */
using Obverio.App.Banca.Views.ViewModels.Prestamo;
using Obverio.App.Banca.Views.Models;

namespace Obverio.App.Banca.Views.Views.Prestamo;

public partial class ResumenTransaccionPage : ContentPage
{
    ResumenTransaccionViewModel _viewModel;
    public ResumenTransaccionPage(ResumenTransaccionViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _viewModel.LoadInfoCommand.Execute(null);
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.closePopUps();
    }

    private void RadioButton_CheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        var RadioButton = (RadioButton) sender;

        // Each button's binding context must be a Questions item and its content a string, or
        // these casts throw.
        var question = (Questions) RadioButton.BindingContext;

        string answer = (string) RadioButton.Content;
        

        // Unchecking sets SelectedAnswer to an empty string rather than null.
        if (e.Value)
        {
            question.SelectedAnswer = answer;
        } else {
            question.SelectedAnswer = String.Empty;
        }
    }
}
