/*
 * Builds the item template for a list of CLABE accounts as part of the PrestamosPage partial
 * class. Each item is a rounded card with an icon on the left and the item's Alias and Clabe
 * values stacked to its right. Tapping the card raises TapGestureRecognizer_SelectedClabe.
 */
using Microsoft.Maui.Controls.Shapes;

namespace Obverio.App.Banca.Views.Views.Prestamo
{
    public partial class PrestamosPage : ContentPage
    {
        /// <summary>
        /// Código del éxito en una petición a la API.
        /// </summary>
        private const string IDOK = "000000";

        /// <summary>
        /// Plantilla de elemento con el alias y la CLABE de la cuenta.
        /// </summary>
        /// <returns>Plantilla de la celda.</returns>
        private DataTemplate CrearPlantillaCuentaClabe()
        {
            // The factory lambda runs for every cell the template creates, so each cell gets its
            // own views and its own tap recognizer instead of sharing instances.
            return new DataTemplate(() =>
            {
                var icono = new Border
                {
                    StrokeThickness = 0,
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) },
                    Content = new Label
                    {
                        FontFamily = "CustomIcon",
                        Text = "\uE920",
                        FontSize = 35,
                        Margin = new Thickness(5),
                    },
                };
                // Colors come from resource keys through SetDynamicResource, so the card follows
                // changes to those resources at run time.
                icono.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
                icono.SetDynamicResource(Border.StrokeProperty, "Primary");
                Grid.SetColumn(icono, 0);
                // Spanning both rows keeps the icon beside both text lines in the Auto-width first
                // column.
                Grid.SetRowSpan(icono, 2);

                var alias = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(15, 0, 0, 0),
                    FontFamily = "ManropeMedum",
                };
                // Bindings resolve against the cell's BindingContext, which is the list item, so
                // items are expected to expose Alias and Clabe properties.
                alias.SetBinding(Label.TextProperty, "Alias");
                alias.SetDynamicResource(Label.TextColorProperty, "Gray900");
                Grid.SetColumn(alias, 1);
                Grid.SetRow(alias, 0);

                var clabe = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(15, 0, 0, 0),
                    FontFamily = "ManropeMedum",
                };
                clabe.SetBinding(Label.TextProperty, "Clabe");
                clabe.SetDynamicResource(Label.TextColorProperty, "Gray900");
                Grid.SetColumn(clabe, 1);
                Grid.SetRow(clabe, 1);

                // Column 0 sizes to the icon and column 1 takes the remaining width. Row 0 fits
                // the alias, and row 1 takes the leftover height for the CLABE.
                var contenido = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star },
                    },
                };
                // The recognizer sits on the whole grid, so a tap anywhere in the card's content
                // reaches the handler. The grid is passed as sender, and its inherited
                // BindingContext is the tapped item.
                var tap = new TapGestureRecognizer();
                tap.Tapped += TapGestureRecognizer_SelectedClabe;
                contenido.GestureRecognizers.Add(tap);
                contenido.Children.Add(icono);
                contenido.Children.Add(alias);
                contenido.Children.Add(clabe);

                var tarjeta = new Border
                {
                    Padding = new Thickness(10),
                    Margin = new Thickness(0, 20, 0, 0),
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(13) },
                    Content = contenido,
                };
                Grid.SetRow(tarjeta, 4);
                tarjeta.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray50");
                // The stroke uses the same key as the background, so the card's outline blends
                // into its fill.
                tarjeta.SetDynamicResource(Border.StrokeProperty, "Gray50");

                // ListView item templates must produce a Cell, so the card is wrapped in a
                // ViewCell.
                return new ViewCell { View = tarjeta };
            });
        }
    }
}
