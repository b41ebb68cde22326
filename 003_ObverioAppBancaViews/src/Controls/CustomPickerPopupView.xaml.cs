/*
 * Shows a modal picker popup. The constructor loads a carousel with the given items and template,
 * sets the body height, and fills in the OK, Cancel and title labels. Tapping either button fades
 * its label and pops the top modal page. OK then raises OkClicked with the carousel's current
 * item. PopupClosed is raised from OnDisappearing, so subscribers hear of a close from either
 * button.
 */
using System.Collections;
using CommunityToolkit.Maui.Views;

namespace Obverio.App.Banca.Views.Controls;

public partial class CustomPickerPopupView : BasePopupPage
{
    #region constructor
    public CustomPickerPopupView(
        IEnumerable itemSource,
        DataTemplate itemTemplate,
        double pickerControlHeight = 400d,
        string okText = "Ok",
        string cancelText = "Cancel",
        string title = "",
        string titleFontFamily = "",
        double titleFontSize = 14d,
        Color? titleTextColor = null)
    {
        InitializeComponent();

        PickerCarousel.ItemsSource = itemSource;
        PickerCarousel.ItemTemplate = itemTemplate;
        Body.HeightRequest = pickerControlHeight;

        // Initialize texts(in case that these value set from code side(not xaml)
        LblOk.Text = okText;
        LblCancel.Text = cancelText;
        LblTitle.Text = title;
        LblTitle.FontFamily = titleFontFamily;
        LblTitle.FontSize = titleFontSize;
        // A null titleTextColor falls back to black, RGB (0, 0, 0).
        LblTitle.TextColor = titleTextColor ?? Color.FromRgb(0, 0, 0);
    }
    #endregion

    #region events
    public event EventHandler<CustomPickerPopupEventArgs> OkClicked;
    public event EventHandler PopupClosed;

    private async void OnTappedOk(object sender, TappedEventArgs e)
    {
        // Animation
        await LblOk.FadeTo(0.5, 200);
        await LblOk.FadeTo(1, 200);

        // This pops whatever modal is on top of the main page's navigation stack, so the popup
        // must have been pushed there modally. OkClicked is raised only after the pop completes,
        // and it still reads the carousel's current item at that point.
        await Application.Current.MainPage.Navigation.PopModalAsync();

        // OK event
        OkClicked?.Invoke(this, new CustomPickerPopupEventArgs(PickerCarousel.CurrentItem));
    }

    private async void OnTappedCancel(object sender, TappedEventArgs e)
    {
        // Animation
        await LblCancel.FadeTo(0.5, 200);
        await LblCancel.FadeTo(1, 200);

        // PopAsync
        await Application.Current.MainPage.Navigation.PopModalAsync();
    }

    protected override void OnDisappearing()
    {
        PopupClosed?.Invoke(this, EventArgs.Empty);
        base.OnDisappearing();
    }
    #endregion
}

public class CustomPickerPopupEventArgs : EventArgs
{
    public object SelectedItem { get; set; }

    public CustomPickerPopupEventArgs(object selectedItem)
    {
        SelectedItem = selectedItem;
    }
}
