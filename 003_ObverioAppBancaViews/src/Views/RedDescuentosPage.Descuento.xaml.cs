/*
 * Builds, in code, the card shown for one discount. A rounded border wraps a single-cell grid that
 * stacks three layers: the content grid and two translucent overlays, which start hidden and are
 * not shown anywhere in this method. The content grid gives 70 parts of its height to the rounded
 * image and 30 parts to a panel holding the name, the address and a "Ver cupón" button. Colours
 * come from the application's resources. Some are read once, with a fallback, and others are
 * linked by key so they follow later changes to those resources.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Obverio.App.Banca.Views.Views;

public partial class RedDescuentosPage : ContentPageBase
{
    /// <summary>
    /// The card of one discount. This factory runs once per item, so every card gets its own
    /// controls, and the string bindings below resolve against that item's properties.
    /// </summary>
    private View LoadDataTemplate()
    {
            // AspectFill scales the picture to cover the 300-unit height and crops the overflow.
            // The rounded border around it clips the cropped edges into 12-unit corners.
            var image = new Image { HeightRequest = 300 };
            // A dynamic resource keeps following the "White" key if the resource dictionary
            // changes later. The TryGetValue lookups below read their value only once, when the
            // card is built.
            image.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
            image.SetBinding(Image.SourceProperty, "ImageCupon");
            image.Aspect = Aspect.AspectFill;
            var imageBorder = new Border
            {
                StrokeThickness = 0,
                Content = image,
                Margin = new Thickness(15, 20, 15, 0),
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = new CornerRadius(12, 12, 12, 12)
                }
            };
            // The Auto rows take only the height the name and the button need, and the Star row
            // for the address takes whatever is left. If "Gray100" is missing, the panel falls
            // back to white, and a non-Color value under that key makes the cast throw.
            var infoStackLayout = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(Microsoft.Maui.GridLength.Auto), // Fila para el Label
                    new RowDefinition(Microsoft.Maui.GridLength.Star), // Fila para detalles
                    new RowDefinition(Microsoft.Maui.GridLength.Auto), // Fila para el botón
                },
                BackgroundColor =
                    Application.Current.Resources.TryGetValue("Gray100", out var infoBgColor)
                        ? (Color)infoBgColor
                        : Colors.White,
                RowSpacing = 5,
                Padding = new Thickness(15, 5, 15, 10)
            };
            var nombreComercioLabel = new Label();
            // Grid.Row is an attached property read by the parent grid. Without it, every child
            // would be placed in row 0 and they would overlap.
            nombreComercioLabel.SetValue(Grid.RowProperty, 0);
            nombreComercioLabel.SetBinding(Label.TextProperty, "NombreComercio");
            nombreComercioLabel.SetDynamicResource(VisualElement.StyleProperty, "Title2");
            infoStackLayout.Children.Add(nombreComercioLabel);
            
            var direccionComercioLabel = new Label();
            direccionComercioLabel.SetValue(Grid.RowProperty, 1);
            direccionComercioLabel.SetBinding(Label.TextProperty, "DireccionComercio");
            direccionComercioLabel.SetDynamicResource(VisualElement.StyleProperty, "InfoLabel");
            infoStackLayout.Children.Add(direccionComercioLabel);
            
            // If the "Success400" resource is missing, the button falls back to teal.
            var button = new Button
            {
                Text = "Ver cupón",
                BackgroundColor =
                    Application.Current.Resources.TryGetValue("Success400", out var buttonBgColor)
                        ? (Color)buttonBgColor
                        : Colors.Teal,
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(15, 0),
                CornerRadius = 10,
                FontSize = 13,
                HeightRequest = 35,
            };
            button.SetDynamicResource(Button.TextColorProperty, "Black");
            // Every card attaches the same handler. The button inherits the card's BindingContext,
            // so the handler can tell which item was tapped from the sender.
            button.Clicked += Button_OnClicked;
            // Wrapping the button lets LayoutOptions.End push it to the right edge at its natural
            // width, so it does not stretch across the whole grid cell.
            var grid2 = new HorizontalStackLayout();
            grid2.Children.Add(button);
            grid2.SetValue(Grid.RowProperty, 2);
            grid2.HorizontalOptions = LayoutOptions.End;
            infoStackLayout.Children.Add(grid2);
            // The star weights split the height 70:30. For a 400-unit card, that gives 280 units
            // to the image row and 120 units to the details row.
            var grid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition(new Microsoft.Maui.GridLength(70, Microsoft.Maui.GridUnitType.Star)), // Fila para la imagen
                    new RowDefinition(new Microsoft.Maui.GridLength(30, Microsoft.Maui.GridUnitType.Star)), // Fila para los detalles
                }
            };
            imageBorder.SetValue(Grid.RowProperty, 0);
            grid.Children.Add(imageBorder);
            infoStackLayout.SetValue(Grid.RowProperty, 1);
            grid.Children.Add(infoStackLayout);
            // A grid with no row or column definitions stacks its children in the same cell in the
            // order they are added. This places the two overlays added next on top of the content.
            var grid3 = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            grid3.Children.Add(grid);
            // The overlay starts hidden and falls back to white if the "TranslucidGreen" key is
            // missing.
            var disponibleGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor =
                    Application.Current.Resources.TryGetValue("TranslucidGreen", out var disponibleGridBgColor)
                        ? (Color)disponibleGridBgColor
                        : Colors.White,
                IsVisible = false,
            };
            grid3.Children.Add(disponibleGrid);
            // Added last, this overlay draws above the green one whenever both are visible.
            var cobradoGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor =
                    Application.Current.Resources.TryGetValue("TranslucidRed", out var cobradoGridBgColor)
                        ? (Color)cobradoGridBgColor
                        : Colors.White,
                IsVisible = false
            };
            grid3.Children.Add(cobradoGrid);
            var cardBorder = new Border
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Content = grid3,
                StrokeShape = new RoundRectangle
                {
                    CornerRadius = new CornerRadius(12, 12, 12, 12)
                }
            };
            // The card's background follows "Gray100" dynamically. The inner panel only copied
            // that value when it was created.
            cardBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray100");
            return cardBorder;
    }
}
