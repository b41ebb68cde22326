using Mopups.Interfaces;
using Obverio.App.Banca.Views.Views.PopUps;

namespace Obverio.App.Banca.Views.Services.Dialog;

/// <summary>
/// Shows alerts with the app's PopUpPage over the current page.
/// </summary>
public class DialogService : IDialogService
{
    private readonly IPopupNavigation _popupNavigation;

    public DialogService(IPopupNavigation popupNavigation)
    {
        _popupNavigation = popupNavigation;
    }

    /// <summary>
    /// Completes when the user closes the popup; PopUpPage has its own "Ok" button, so the label is
    /// not shown.
    /// </summary>
    public async Task ShowAlertAsync(string message, string title, string buttonLabel)
    {
        var popUp = new PopUpPage(title, message);
        await _popupNavigation.PushAsync(popUp);
        await popUp.PopupClosedTask;
    }
}
