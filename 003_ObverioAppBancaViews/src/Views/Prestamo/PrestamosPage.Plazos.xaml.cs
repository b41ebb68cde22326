/*
 * Builds the row template for the loan-term list. Each row is a rounded card whose tappable
 * content goes to TapGestureRecognizer_SelectedPlazo, with its text bound to Promocion and its
 * colors taken from theme resources. A static property exposes one shared page instance.
 */
using Microsoft.Maui.Controls.Shapes;

namespace Obverio.App.Banca.Views.Views.Prestamo;

public partial class PrestamosPage : ContentPage
{
	/// <summary>
	/// Stays null until a value is assigned through singleton.
	/// </summary>
	private static PrestamosPage _singleton;

	public static PrestamosPage singleton
    {
		get { return _singleton; }
		set { _singleton = value; }
	}

	private DataTemplate CreatePlazoTemplate()
	{
		// The factory runs once per list row, so each card gets its own tap recognizer, label and
		// border, and all recognizers share the same handler.
		return new DataTemplate(() =>
		{
			var tapGesture = new TapGestureRecognizer();
			tapGesture.Tapped += TapGestureRecognizer_SelectedPlazo;

			var lblPromocion = new Label
			{
				VerticalTextAlignment = TextAlignment.Center,
				FontAttributes = FontAttributes.Bold,
				FontFamily = "ManropeMedum"
			};
			lblPromocion.SetBinding(Label.TextProperty, "Promocion");
			lblPromocion.SetDynamicResource(Label.TextColorProperty, "Gray900");

			var stack = new StackLayout();
			stack.GestureRecognizers.Add(tapGesture);
			stack.Children.Add(lblPromocion);

			var border = new Border
			{
				Padding = new Thickness(10),
				Margin = new Thickness(0, 20, 0, 0),
				StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(13, 13, 13, 13) },
				Content = stack
			};
			// SetDynamicResource, unlike a fixed color, repaints the card whenever the Gray50
			// resource is replaced at run time.
			border.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray50");
			border.SetDynamicResource(Border.StrokeProperty, "Gray50");

			return new ViewCell { View = border };
		});
	}
}
