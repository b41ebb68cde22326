// Stand-in for the Mopups package (Mopups.Pages.PopupPage): the base page of the app's popups.
namespace Mopups.Pages;

public class PopupPage : ContentPage
{
    public bool CloseWhenBackgroundIsClicked { get; set; } = true;
}
