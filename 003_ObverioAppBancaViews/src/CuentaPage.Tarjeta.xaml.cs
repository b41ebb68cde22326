/*
 * Builds the view tree for one account card in code instead of XAML. A CardView fills the grid's
 * star row, and a detail grid below it holds the balance-update date beside a lock button and
 * lock-status label. Every varying value comes from string binding paths, so the tree shows data
 * only once a binding context is set on it. The lock button is registered by name in a name scope
 * owned by the returned grid.
 */
using Obverio.App.Banca.Views.Views.Controls;
using Microsoft.Maui.Controls.Internals;

namespace Obverio.App.Banca.Views;

public partial class CuentaPage : ContentPage
{
    /// <summary>
    /// Each call returns a fresh, unattached tree, so the same template can be created many times,
    /// each copy bound to a different context.
    /// </summary>
    private Grid CrearPlantillaTarjeta()
    {
        var grid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            },
            Margin = new Thickness(2, 0)
        };

        var tarjeta = new CardView
        {
            HorizontalOptions = LayoutOptions.Fill,
            Margin = new Thickness(10, 0, 10, 0),
            VerticalOptions = LayoutOptions.Fill
        };
        tarjeta.SetBinding(CardView.NumeroTarjetaProperty, "NoCuentaOculto");
        // SetValue fixes a value on this instance, unaffected by the binding context, so the card
        // never censors the number it gets from NoCuentaOculto.
        tarjeta.SetValue(CardView.CensurarNumeroTarjetaProperty, false);
        tarjeta.SetBinding(CardView.NombrePropietarioProperty, "NombreCliente");
        tarjeta.SetBinding(CardView.SaldoProperty, "SaldoAhorro");
        tarjeta.SetBinding(CardView.ImagenLogoProperty, "Logo");
        tarjeta.SetValue(CardView.ImagenLogoNeedAuthenticationProperty, true);
        tarjeta.SetValue(CardView.TextoPlacaProperty, "Personal");
        tarjeta.SetValue(CardView.IsVisibleSaldoProperty, true);
        tarjeta.SetValue(CardView.IsWalletProperty, true);
        tarjeta.SetBinding(CardView.ColorFondoProperty, "FondoColor");
        tarjeta.SetBinding(CardView.ColorTextoProperty, "TextoColor");
        tarjeta.SetBinding(CardView.ColorFondoPlacaProperty, "FontoPlecaColor");
        tarjeta.SetBinding(CardView.ColorTextoPlacaProperty, "TextoPlecaColor");
        tarjeta.SetBinding(CardView.ImagenFondoProperty, "Imagen");
        tarjeta.SetBinding(CardView.ProveedorProperty, "Proveedor");
        tarjeta.SetValue(CardView.ImagenFondoNeedAuthenticationProperty, true);
        grid.Children.Add(tarjeta);

        // The star columns split 0.85 to 0.15; on a 300-unit width that gives 255 for the date and
        // 45 for the lock block.
        var detalle = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Star)
            },
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(0.85, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(0.15, GridUnitType.Star))
            },
            VerticalOptions = LayoutOptions.End
        };
        // Row 1 is Auto, so it takes the detail grid's height and the star row 0 gives the card
        // whatever height is left.
        Grid.SetRow(detalle, 1);

        var fechaActualizacion = new Label
        {
            Margin = new Thickness(0, 20, 0, 0),
            FontSize = 12,
            FontFamily = "Manrope",
            FontAttributes = FontAttributes.Bold
        };
        Grid.SetRow(fechaActualizacion, 0);
        // The bound value is shown after the fixed prefix as year-month-day and 24-hour
        // hours:minutes.
        fechaActualizacion.SetBinding(Label.TextProperty, "FechaActualizacion", stringFormat: "Saldo Actualizado: {0:yyyy-MM-dd HH:mm}");
        fechaActualizacion.SetDynamicResource(Label.TextColorProperty, "Gray500");
        detalle.Children.Add(fechaActualizacion);

        // The negative spacing pulls the status label up into the button's area, and the block is
        // capped at 50 units high while spanning both detail rows.
        var bloqueo = new VerticalStackLayout
        {
            Margin = new Thickness(0, 0, 20, 0),
            Spacing = -7,
            MaximumHeightRequest = 50,
            VerticalOptions = LayoutOptions.Start
        };
        Grid.SetRow(bloqueo, 0);
        Grid.SetColumn(bloqueo, 1);
        Grid.SetRowSpan(bloqueo, 2);

        // Scaling to 0.65 draws the 40-unit button at about 26 units, but layout still reserves
        // the full 40.
        var btnBloquearTajeta = new ImageButton
        {
            StyleId = "BtnBloquearTajeta",
            WidthRequest = 40,
            HeightRequest = 40,
            Padding = new Thickness(6),
            ScaleX = 0.65,
            ScaleY = 0.65,
            CornerRadius = 6,
            Aspect = Aspect.Fill
        };
        btnBloquearTajeta.SetBinding(ImageButton.SourceProperty, "BloquoImageTarjeta");
        btnBloquearTajeta.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray100");
        // The button and the status label share this flag, so they appear and disappear together.
        btnBloquearTajeta.SetBinding(VisualElement.IsVisibleProperty, "MostrarTarjetaBloqueoLabel");
        btnBloquearTajeta.Clicked += ImageButton_Clicked;
        bloqueo.Children.Add(btnBloquearTajeta);

        var estatusBloqueo = new Label
        {
            FontSize = 5,
            FontAttributes = FontAttributes.Bold,
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.Center
        };
        estatusBloqueo.SetBinding(Label.TextProperty, "EstatusTarjetaBloqueo");
        estatusBloqueo.SetBinding(VisualElement.IsVisibleProperty, "MostrarTarjetaBloqueoLabel");
        bloqueo.Children.Add(estatusBloqueo);

        detalle.Children.Add(bloqueo);
        grid.Children.Add(detalle);

        // Giving each grid its own scope keeps the name from clashing across the many copies, and
        // a name lookup from inside this grid finds this copy's button.
        var nombres = new NameScope();
        NameScope.SetNameScope(grid, nombres);
        ((INameScope)nombres).RegisterName("BtnBloquearTajeta", btnBloquearTajeta);

        return grid;
    }
}
