/*
 * Builds, in code, the layout for one bound item on this page: a vertical stack showing the item's
 * icon, name, barcode text, current folio, date and description, followed by a download button and
 * a cancel button. Each element binds to a property path on whatever object becomes its
 * BindingContext, so the item type must expose those exact names. The two buttons route their
 * clicks to Button_Clicked and Button_Clicked_1 on the page.
 */
namespace Obverio.App.Banca.Views.Views;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

public partial class BeneficiosEspecialesPage : ContentPageBase
{
    /// <summary>
    /// Creates a new element tree on every call, so no controls are shared between items. Children
    /// are added in display order, from top to bottom.
    /// </summary>
    private object LoadDataTemplate()
    {
        // The stack is fixed at 300 units wide, and the centered children are aligned within that
        // width.
        var stackLayout = new StackLayout { WidthRequest = 300d };

        // This 60 by 60 rounded tile frames the icon, with a faint black shadow offset by 5,5. The
        // cast assumes the Gray50 resource is a Color.
        var border = new Border
        {
            HeightRequest = 60d,
            WidthRequest = 60d,
            BackgroundColor = (Color)FindStaticResource("Gray50"),
            Padding = new Thickness(0d),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(10d),
            Shadow = new Shadow
            {
                Brush = Brush.Black,
                Offset = new Point(5d, 5d),
                Radius = 20f,
                Opacity = 0.1f
            },
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10d, 10d, 10d, 10d) }
        };
        Grid.SetRow(border, 0);
        Grid.SetColumn(border, 1);
        var imageTokenView = new global::Obverio.App.Banca.Views.Views.Controls.ImageTokenView();
        imageTokenView.SetBinding(global::Obverio.App.Banca.Views.Views.Controls.ImageTokenView.SourceProperty, "Icono");
        // AspectFill crops the bound Icono image to fill the square. Zero padding lets it reach
        // the tile's edges.
        imageTokenView.SetValue(global::Obverio.App.Banca.Views.Views.Controls.ImageTokenView.AspectProperty, Aspect.AspectFill);
        border.Content = imageTokenView;
        stackLayout.Children.Add(border);

        var label = new Label
        {
            Style = (Style)FindStaticResource("TitlePage"),
            Margin = new Thickness(0d, 0d, 0d, 20d),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        label.SetBinding(Label.TextProperty, "Nombre");
        Grid.SetRow(label, 0);
        Grid.SetColumn(label, 0);
        stackLayout.Children.Add(label);

        var button = new Button
        {
            Text = "Descargar imagen",
            HorizontalOptions = LayoutOptions.Center,
            Style = (Style)FindStaticResource("Btn-Primary")
        };
        // Every item's download button shares this one handler.
        button.Clicked += Button_Clicked;
        // The item's SeeButtonDownloadImg value shows or hides the button.
        button.SetBinding(VisualElement.IsVisibleProperty, "SeeButtonDownloadImg");
        stackLayout.Children.Add(button);

        // The bound barCode string is shown as text in the CCode128_S3 font instead of as an
        // image. SeeImgCode controls its visibility.
        var label_1 = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center,
            FontFamily = "CCode128_S3",
            TextColor = Colors.Black,
            FontSize = 24d
        };
        // Binding paths are case-sensitive, so the item's property must be spelled barCode with a
        // lowercase b.
        label_1.SetBinding(Label.TextProperty, "barCode");
        label_1.SetBinding(VisualElement.IsVisibleProperty, "SeeImgCode");
        stackLayout.Children.Add(label_1);

        // This is a 200 by 40 rounded box with a 20-unit top margin that frames Folio_actual. The
        // next box repeats it for the date.
        var border_1 = new Border
        {
            HeightRequest = 40d,
            WidthRequest = 200d,
            Margin = new Thickness(0d, 20d, 0d, 0d),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10d, 10d, 10d, 10d) }
        };
        var label_2 = new Label
        {
            Style = (Style)FindStaticResource("InfoLabel"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        label_2.SetBinding(Label.TextProperty, "Folio_actual");
        border_1.Content = label_2;
        stackLayout.Children.Add(border_1);

        var border_2 = new Border
        {
            HeightRequest = 40d,
            WidthRequest = 200d,
            Margin = new Thickness(0d, 20d, 0d, 0d),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10d, 10d, 10d, 10d) }
        };
        var label_3 = new Label
        {
            Style = (Style)FindStaticResource("InfoLabel"),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        // No converter or StringFormat is set, so the bound value's own string form is displayed.
        label_3.SetBinding(Label.TextProperty, "Fecha_Convert");
        border_2.Content = label_3;
        stackLayout.Children.Add(border_2);

        var label_4 = new Label
        {
            Style = (Style)FindStaticResource("Title3"),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center,
            Margin = new Thickness(0d, 10d, 0d, 0d)
        };
        label_4.SetBinding(Label.TextProperty, "Descripcion");
        Grid.SetRow(label_4, 0);
        Grid.SetColumn(label_4, 0);
        stackLayout.Children.Add(label_4);

        // The 30-unit side and bottom margins narrow the cancel button and leave space below it.
        // Its clicks go to Button_Clicked_1.
        var button_1 = new Button
        {
            Text = "Cancelar",
            Style = (Style)FindStaticResource("Btn-Cancel"),
            Margin = new Thickness(30d, 10d, 30d, 30d)
        };
        button_1.Clicked += Button_Clicked_1;
        stackLayout.Children.Add(button_1);

        return stackLayout;
    }
}
