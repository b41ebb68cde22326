/*
 * Builds in code the visual row for one account movement: a tappable outer grid holding a rounded
 * card whose inner grid puts a logo on the left, name and date in the middle, and amount and
 * status on the right. All bindings resolve against the row's inherited BindingContext. Colors set
 * with SetDynamicResource follow later resource changes, while those taken through StaticColor are
 * read once, when the row is built.
 */
using Obverio.App.Banca.Views.Views.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace Obverio.App.Banca.Views;

public partial class CuentaPage : ContentPage
{
	/// <summary>
	/// Each call builds a new, independent element tree, so every row gets its own gesture
	/// recognizer, labels and bindings.
	/// </summary>
	private Grid CreateMovimientoTemplate()
	{
		var container = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			Padding = new Thickness(0, 2.5),
			Margin = new Thickness(0, 5, 0, 5)
		};
		// The recognizer sits on the outer container, so taps on the card and on the container's
		// padding and margin area both reach the handler.
		var tap = new TapGestureRecognizer();
		tap.Tapped += ComprobanteMovimiento_OnTapped;
		container.GestureRecognizers.Add(tap);

		var card = new Border
		{
			Margin = new Thickness(20, 0),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10, 10, 10, 10) }
		};
		// Dynamic resources re-read the key when the dictionary entry changes, unlike the one-time
		// lookups done by StaticColor.
		card.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray50");
		card.SetDynamicResource(Border.StrokeProperty, "White");

		var content = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill
		};
		// Two auto rows and three columns: logo (auto), text (star, takes the remaining width) and
		// amount/status (auto). On a 400-wide grid with an 80-wide logo and a 100-wide amount, the
		// text column gets 220.
		content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

		var imageBorder = new Border
		{
			VerticalOptions = LayoutOptions.Center,
			Margin = new Thickness(15, 17, 15, 17),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8, 8, 8, 8) }
		};
		Grid.SetColumn(imageBorder, 0);
		Grid.SetRow(imageBorder, 0);
		// Spanning both rows keeps the logo centred beside the name and date lines.
		Grid.SetRowSpan(imageBorder, 2);
		imageBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
		imageBorder.SetDynamicResource(Border.StrokeProperty, "White");

		var image = new ImageTokenView();
		image.SetValue(ImageTokenView.DefaultImageProperty, "app_logo");
		image.SetBinding(ImageTokenView.SourceProperty, "ImagenEstablecimiento");
		image.SetValue(ImageTokenView.AspectProperty, Aspect.AspectFit);
		image.HeightRequest = 50;
		image.WidthRequest = 50;
		// Read once at build time; it is null if neither resource dictionary has the key.
		image.CustomBackgroundColor = StaticColor("White");
		imageBorder.Content = image;
		content.Children.Add(imageBorder);

		var nombre = new Label
		{
			Margin = new Thickness(0, 15, 0, 0),
			FontFamily = "ManropeExtraBold",
			TextColor = StaticColor("Gray900"),
			LineBreakMode = LineBreakMode.TailTruncation
		};
		Grid.SetRow(nombre, 0);
		Grid.SetColumn(nombre, 1);
		nombre.SetBinding(Label.TextProperty, "Nombre");
		content.Children.Add(nombre);

		var fecha = new Label
		{
			Margin = new Thickness(0, 0, 0, 0),
			FontFamily = "ManropeRegular",
			FontSize = 14
		};
		Grid.SetRow(fecha, 1);
		Grid.SetColumn(fecha, 1);
		fecha.SetBinding(Label.TextProperty, "Fecha");
		fecha.SetDynamicResource(Label.TextColorProperty, "Gray500");
		content.Children.Add(fecha);

		var monto = new Label
		{
			FontFamily = "ManropeMedium",
			FontAttributes = FontAttributes.Bold,
			Margin = new Thickness(0, 15, 15, 0),
			HorizontalTextAlignment = TextAlignment.End,
			HorizontalOptions = LayoutOptions.End,
			FontSize = 15
		};
		Grid.SetRow(monto, 0);
		Grid.SetColumn(monto, 2);
		monto.SetBinding(Label.TextProperty, "Monto");
		// The text color is bound to the item, so each movement supplies its own amount color.
		monto.SetBinding(Label.TextColorProperty, "MontoColor");
		content.Children.Add(monto);

		var estatus = new Label
		{
			FontFamily = "ManropeRegular",
			FontSize = 13,
			Margin = new Thickness(0, 0, 15, 0)
		};
		Grid.SetRow(estatus, 1);
		Grid.SetColumn(estatus, 2);
		estatus.SetBinding(Label.TextProperty, "Estatus");
		estatus.SetDynamicResource(Label.TextColorProperty, "Gray500");
		content.Children.Add(estatus);

		card.Content = content;
		container.Children.Add(card);
		return container;
	}

	/// <summary>
	/// Page resources are searched first, so a page entry overrides an application entry with the
	/// same key; a found value that is not a Color makes the cast throw.
	/// </summary>
	private Color StaticColor(string key) =>
		Resources.TryGetValue(key, out var value) || Application.Current.Resources.TryGetValue(key, out value)
			? (Color)value
			: null;
}
