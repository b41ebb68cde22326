/*
 * Builds, in code, the view for one special benefit: a rounded card with a bound background image
 * under a bottom-to-top gradient, an icon tile, name and description text, and tappable labels for
 * more information, a coupon and availability. Colors and styles come from a lookup that prefers
 * the page's own resources over the application's. All displayed data comes through bindings on
 * the binding context (HasBeneficiosEspeciales, Imagen, Nombre, Descripcion, SeeCupon,
 * Disponible), and taps are routed to handlers on this page.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.DependencyInjection;
using Obverio.App.Banca.Views.Views.Controls;

namespace Obverio.App.Banca.Views.Views;

public partial class BeneficiosEspecialesPage : ContentPageBase
{
	/// <summary>
	/// Checks the page's Resources first and only then the application's; the application indexer
	/// throws when the key is missing there too, and callers cast the result directly, so a missing
	/// key or wrong type fails while the view is being built.
	/// </summary>
	private object FindStaticResource(string key)
	{
		if (Resources.TryGetValue(key, out var value))
			return value;
		return Microsoft.Maui.Controls.Application.Current.Resources[key];
	}

	/// <summary>
	/// Each call creates a fresh view tree with its own gesture recognizers, so no controls are
	/// shared between returned items.
	/// </summary>
	private View LoadBeneficioEspecialTemplate()
	{
		var itemGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			Margin = new Thickness(0, 7)
		};
		// Row 1 only takes effect when the returned grid is added to a parent Grid.
		Grid.SetRow(itemGrid, 1);
		itemGrid.SetBinding(VisualElement.IsVisibleProperty, "HasBeneficiosEspeciales");

		var card = new Border
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			HeightRequest = 170,
			StrokeThickness = 0,
			Margin = new Thickness(20, 0),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15, 15, 15, 15) }
		};
		// A dynamic resource, so a later change to Primary500 recolors the card, unlike the
		// FindStaticResource values below, which are read once at build time.
		card.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary500");

		var cardContent = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill
		};

		var backgroundGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill
		};

		var backgroundImage = new ImageTokenView();
		// The path goes through Imagen, so the background stays empty while Imagen is null.
		backgroundImage.SetBinding(ImageTokenView.SourceProperty, "Imagen.Imagen_fondo");
		backgroundImage.SetValue(ImageTokenView.AspectProperty, Aspect.AspectFill);
		backgroundGrid.Children.Add(backgroundImage);

		// Start (0,1) is the bottom and end (0,0) the top: TranslucidBlack holds up to 30% of the
		// height from the bottom, then blends into TranslucidWhite by 70%.
		var gradient = new LinearGradientBrush
		{
			StartPoint = new Point(0, 1),
			EndPoint = new Point(0, 0)
		};
		gradient.GradientStops.Add(new GradientStop
		{
			Color = (Color)FindStaticResource("TranslucidBlack"),
			Offset = 0.3f
		});
		gradient.GradientStops.Add(new GradientStop
		{
			Color = (Color)FindStaticResource("TranslucidWhite"),
			Offset = 0.7f
		});

		var overlay = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			Background = gradient
		};
		// Added after the image so the gradient is drawn over it.
		backgroundGrid.Children.Add(overlay);
		cardContent.Children.Add(backgroundGrid);

		// Row 0 is sized to its content (icon and text) and row 1 takes the remaining height.
		var contentGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			RowDefinitions = new RowDefinitionCollection(
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star))
		};

		var iconImage = new ImageTokenView();
		iconImage.SetBinding(ImageTokenView.SourceProperty, "Imagen.Icono");
		iconImage.SetValue(ImageTokenView.AspectProperty, Aspect.AspectFill);

		var iconBorder = new Border
		{
			HorizontalOptions = LayoutOptions.End,
			HeightRequest = 60,
			WidthRequest = 60,
			BackgroundColor = (Color)FindStaticResource("Gray50"),
			Padding = new Thickness(0),
			VerticalOptions = LayoutOptions.End,
			Margin = new Thickness(10),
			Shadow = new Microsoft.Maui.Controls.Shadow
			{
				Brush = Brush.Black,
				Offset = new Point(5, 5),
				Radius = 20,
				Opacity = 0.1f
			},
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10, 10, 10, 10) },
			Content = iconImage
		};
		// Shares row 0 with the text stack; End alignment against the stack's Start keeps the two
		// in opposite corners.
		Grid.SetRow(iconBorder, 0);
		contentGrid.Children.Add(iconBorder);

		var textStack = new VerticalStackLayout
		{
			VerticalOptions = LayoutOptions.Start,
			HorizontalOptions = LayoutOptions.Start,
			Margin = new Thickness(20),
			Spacing = 5
		};
		Grid.SetRow(textStack, 0);

		var nameLabel = new Label
		{
			Style = (Style)FindStaticResource("Title2"),
			TextColor = (Color)FindStaticResource("Gray50"),
			FontSize = 15
		};
		nameLabel.SetBinding(Label.TextProperty, "Nombre");
		textStack.Children.Add(nameLabel);

		var descriptionLabel = new Label
		{
			Style = (Style)FindStaticResource("Title2"),
			TextColor = (Color)FindStaticResource("Gray50"),
			FontSize = 12
		};
		descriptionLabel.SetBinding(Label.TextProperty, "Descripcion");
		textStack.Children.Add(descriptionLabel);
		contentGrid.Children.Add(textStack);

		var moreInfoLabel = new Label
		{
			Text = "Más información",
			Style = (Style)FindStaticResource("Title2"),
			TextColor = (Color)FindStaticResource("Gray50"),
			FontSize = 14,
			TextDecorations = TextDecorations.Underline,
			Margin = new Thickness(0, 0, 20, 0),
			HorizontalOptions = LayoutOptions.End
		};
		Grid.SetRow(moreInfoLabel, 1);
		var moreInfoTap = new TapGestureRecognizer();
		// Tapping runs the page's TapGestureRecognizer_Tapped_2; the sender is this label, whose
		// binding context is the item.
		moreInfoTap.Tapped += TapGestureRecognizer_Tapped_2;
		moreInfoLabel.GestureRecognizers.Add(moreInfoTap);
		contentGrid.Children.Add(moreInfoLabel);

		var footerGrid = new Grid
		{
			Margin = new Thickness(20),
			VerticalOptions = LayoutOptions.End
		};
		Grid.SetRow(footerGrid, 2);
		footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
		footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

		var couponLabel = new Label
		{
			Text = "Ver cupón disponible",
			Style = (Style)FindStaticResource("Title2"),
			TextColor = (Color)FindStaticResource("Gray50"),
			FontSize = 12,
			TextDecorations = TextDecorations.Underline,
			Margin = new Thickness(0, 0, 0, 0)
		};
		// The coupon link is shown only when SeeCupon is true.
		couponLabel.SetBinding(VisualElement.IsVisibleProperty, "SeeCupon");
		Grid.SetColumn(couponLabel, 0);
		var couponTap = new TapGestureRecognizer();
		// Tapping runs the page's TapGestureRecognizer_Tapped_1 with this label as sender.
		couponTap.Tapped += TapGestureRecognizer_Tapped_1;
		couponLabel.GestureRecognizers.Add(couponTap);
		footerGrid.Children.Add(couponLabel);

		var availableLabel = new Label
		{
			Style = (Style)FindStaticResource("Title2"),
			HorizontalOptions = LayoutOptions.End,
			TextColor = (Color)FindStaticResource("Gray50"),
			FontSize = 12,
			Margin = new Thickness(10, 0, 0, 0)
		};
		// The right-hand column shows Disponible at its own width, and tapping it runs
		// TapGestureRecognizer_Tapped_Redimir.
		availableLabel.SetBinding(Label.TextProperty, "Disponible");
		Grid.SetColumn(availableLabel, 1);
		var redeemTap = new TapGestureRecognizer();
		redeemTap.Tapped += TapGestureRecognizer_Tapped_Redimir;
		availableLabel.GestureRecognizers.Add(redeemTap);
		footerGrid.Children.Add(availableLabel);

		contentGrid.Children.Add(footerGrid);
		cardContent.Children.Add(contentGrid);
		// Final nesting: itemGrid holds card, which holds cardContent, where backgroundGrid sits
		// beneath contentGrid because it was added first.
		card.Content = cardContent;
		itemGrid.Children.Add(card);
		return itemGrid;
	}
}
