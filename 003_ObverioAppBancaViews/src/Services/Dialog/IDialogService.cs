/*
 * The shown DialogService's task completes only when the user closes the alert.
 */
namespace Obverio.App.Banca.Views.Services.Dialog;

public interface IDialogService
{
    Task ShowAlertAsync(string message, string title, string buttonLabel);
}
