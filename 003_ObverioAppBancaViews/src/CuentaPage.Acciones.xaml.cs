using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace Obverio.App.Banca.Views;

public partial class CuentaPage : ContentPage
{
    private DataTemplate CreateAccionesTemplate()
    {
        // The factory lambda runs once per realized item, so every tile, label and gesture
        // recognizer is created fresh for each view that uses this template.
        return new DataTemplate(() =>
        {
            var contenedor = new VerticalStackLayout
            {
                VerticalOptions = LayoutOptions.Fill
            };

            // Four equal star columns split whatever width is left after margins and spacing. For
            // a 390-wide container that leaves 390 - 40 - 30 = 320, so each tile is 80 wide.
            var accionesGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Margin = new Thickness(20, 15, 20, 0),
                ColumnSpacing = 10,
                ColumnDefinitions =
                {
                    new ColumnDefinition(new GridLength(25, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(25, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(25, GridUnitType.Star)),
                    new ColumnDefinition(new GridLength(25, GridUnitType.Star))
                }
            };

            // Only this tile raises a code-behind Tapped event. The other three bind a command on
            // the binding context instead.
            var servicios = CreateAccionTile(0, CreateAccionImage("new_servicios", 8, 0.8), "Servicios", Thickness.Zero);
            var serviciosTap = new TapGestureRecognizer();
            serviciosTap.Tapped += PagoServicios_OnTapped;
            servicios.GestureRecognizers.Add(serviciosTap);
            accionesGrid.Children.Add(servicios);

            // Enviar uses a font glyph rather than an image file. Its colour follows the Secondary
            // resource key.
            var enviarIcono = new Label
            {
                FontFamily = "CustomIcon",
                Text = "\uE923",
                FontSize = 19,
                Padding = new Thickness(2),
                Margin = new Thickness(0, 8),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            enviarIcono.SetDynamicResource(Label.TextColorProperty, "Secondary");
            var enviar = CreateAccionTile(1, enviarIcono, "Enviar", new Thickness(0, 4, 0, 0));
            enviar.GestureRecognizers.Add(CreateCommandTap("MostrarCommand"));
            accionesGrid.Children.Add(enviar);

            var recibir = CreateAccionTile(2, CreateAccionImage("new_recibir", 5, 0.6), "Recibir", new Thickness(0, 5, 0, 0));
            recibir.GestureRecognizers.Add(CreateCommandTap("RecibirCommand"));
            accionesGrid.Children.Add(recibir);

            var mas = CreateAccionTile(3, CreateAccionImage("new_mas", 8, 0.7), "Más", Thickness.Zero);
            mas.GestureRecognizers.Add(CreateCommandTap("MoreCommand"));
            accionesGrid.Children.Add(mas);

            contenedor.Children.Add(accionesGrid);

            var movimientosGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Fill,
                Margin = new Thickness(20, 21, 20, 0)
            };

            var movimientosLabel = new Label
            {
                Text = "Movimientos",
                Style = FindStyle("Title2")
            };
            movimientosGrid.Children.Add(movimientosLabel);

            var verTodosLabel = new Label
            {
                Text = "Ver todos",
                Style = FindStyle("LinkLabel"),
                HorizontalOptions = LayoutOptions.End
            };
            verTodosLabel.GestureRecognizers.Add(CreateCommandTap("VerTodosCommand"));
            movimientosGrid.Children.Add(verTodosLabel);

            contenedor.Children.Add(movimientosGrid);

            return contenedor;
        });
    }

    /// <summary>
    /// The column argument places the tile in the caller's four-column grid. textoMargin lets each
    /// caller nudge its caption vertically to line up with icons of different visual size.
    /// </summary>
    private static Border CreateAccionTile(int column, View icono, string texto, Thickness textoMargin)
    {
        var tile = new Border
        {
            StrokeThickness = 0,
            HeightRequest = 105,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) }
        };
        Grid.SetColumn(tile, column);
        tile.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray50");

        var contenido = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        // The white inner border frames the icon inside the grey tile, with 22 units of side
        // margin and 15 units of top and bottom margin.
        var iconoBorder = new Border
        {
            Margin = new Thickness(22, 15),
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8) },
            Content = icono
        };
        Grid.SetRow(iconoBorder, 0);
        iconoBorder.SetDynamicResource(Border.StrokeProperty, "White");
        iconoBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
        contenido.Children.Add(iconoBorder);

        var textoLabel = new Label
        {
            Text = texto,
            Margin = textoMargin,
            FontFamily = "ManropeMedium",
            FontSize = 13,
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Center
        };
        Grid.SetRow(textoLabel, 1);
        textoLabel.SetDynamicResource(Label.TextColorProperty, "Gray500");
        contenido.Children.Add(textoLabel);

        tile.Content = contenido;
        return tile;
    }

    /// <summary>
    /// Scale is applied at render time, after layout. An icon scaled 0.8 still takes up 28 plus
    /// margin in layout, but it draws at about 22.4.
    /// </summary>
    private static Image CreateAccionImage(string source, double margin, double scale)
    {
        return new Image
        {
            Source = ImageSource.FromFile(source),
            Aspect = Aspect.AspectFit,
            HeightRequest = 28,
            WidthRequest = 28,
            MaximumHeightRequest = 30,
            MaximumWidthRequest = 30,
            Margin = new Thickness(margin),
            Scale = scale,
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.CenterAndExpand
        };
    }

    private static TapGestureRecognizer CreateCommandTap(string commandPath)
    {
        var tap = new TapGestureRecognizer();
        // With no explicit source, the path resolves against the binding context the recognizer
        // inherits from its view. If that context has no such property, the tap does nothing.
        tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
        return tap;
    }

    /// <summary>
    /// Page resources are checked before application resources, so a page-level key wins. The
    /// method returns null if the key is found in neither, or if the value found is not a Style.
    /// </summary>
    private Style FindStyle(string key)
    {
        if (Resources.TryGetValue(key, out var value))
            return value as Style;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value as Style;
        return null;
    }
}
