/*
 * A see-through modal page whose body comes from the PopupContent bindable property. Each non-null
 * value set on it is placed in the ContentView element, and ClosePopup dismisses the page by
 * popping the top modal page from the main page's navigation.
 */
namespace Obverio.App.Banca.Views.Controls;

public partial class BasePopupPage : ContentPage
{
    public BasePopupPage()
	{
		InitializeComponent();
        // An ARGB value with zero alpha, so whatever lies under the modal stays visible around the
        // content.
        BackgroundColor = Color.FromArgb("#00000000");
    }

    private static void PopupContentPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
    {
        var currentControl = (BasePopupPage)bindable;
        // A null value leaves the previous content in place.
        if (newvalue is not null)
        {
            currentControl.ContentView.Content = (View)newvalue;
        }
    }

    public static BindableProperty PopupContentProperty =
     BindableProperty.Create("PopupContent", typeof(View), typeof(BasePopupPage), null, BindingMode.OneWay, propertyChanged: PopupContentPropertyChanged);
    public View PopupContent
    {
        get => (View)GetValue(PopupContentProperty);
        set => SetValue(PopupContentProperty, value);
    }

    public async void ClosePopup()
    {
        await Application.Current.MainPage.Navigation.PopModalAsync();
    }
}
