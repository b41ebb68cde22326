#pragma warning disable CS0108
using Microsoft.Maui.Controls.Shapes;
using Obverio.App.Banca.Views.Views.Controls;

namespace Obverio.App.Banca.Views.Views;

public partial class BeneficiosEspecialesPage : ContentPageBase
{
	public BeneficiosEspecialesPage()
	{
		InitializeComponent();
	}

	private DataTemplate CreateBeneficioTemplate()
	{
		// Passing the factory rather than a built view means a new view tree is created each time
		// the template is used, so every item gets its own controls and bindings.
		return new DataTemplate(CreateBeneficioView);
	}

	private View CreateBeneficioView()
	{
		var contenedor = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			Margin = new Thickness(0, 7)
		};

		var tarjeta = new Border
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			HeightRequest = 170,
			StrokeThickness = 0,
			Margin = new Thickness(20, 0),
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15) }
		};
		// A dynamic resource reference makes the card's background follow later changes to
		// Primary500, whereas GetResource reads a value only once.
		tarjeta.SetDynamicResource(VisualElement.BackgroundColorProperty, "Primary500");

		var tap = new TapGestureRecognizer();
		tap.Tapped += TapGestureRecognizer_Tapped;
		tarjeta.GestureRecognizers.Add(tap);

		var contenido = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill
		};

		var fondo = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill
		};

		var imagen = new ImageTokenView();
		imagen.SetBinding(ImageTokenView.SourceProperty, "Imagen");
		imagen.SetValue(ImageTokenView.AspectProperty, Aspect.AspectFill);
		fondo.Children.Add(imagen);

		// Offsets run from the start point at the bottom to the end point at the top, so
		// TranslucidBlack fills the lowest 30%, TranslucidWhite fills the area above 70%, and the
		// band between blends the two.
		var gradiente = new LinearGradientBrush
		{
			StartPoint = new Point(0, 1),
			EndPoint = new Point(0, 0)
		};
		gradiente.GradientStops.Add(new GradientStop { Color = GetResource<Color>("TranslucidBlack"), Offset = 0.3f });
		gradiente.GradientStops.Add(new GradientStop { Color = GetResource<Color>("TranslucidWhite"), Offset = 0.7f });

		// The overlay is added after the image, so it is drawn on top of it.
		var capa = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			Background = gradiente
		};
		fondo.Children.Add(capa);
		contenido.Children.Add(fondo);

		var datos = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			RowDefinitions = new RowDefinitionCollection(
				new RowDefinition(GridLength.Auto),
				new RowDefinition(GridLength.Star))
		};

		var placa = new Border
		{
			HorizontalOptions = LayoutOptions.End,
			VerticalOptions = LayoutOptions.End,
			HeightRequest = 25,
			WidthRequest = 80,
			BackgroundColor = GetResource<Color>("Gray50"),
			Padding = new Thickness(8, 5),
			Margin = new Thickness(10),
			Shadow = new Shadow
			{
				Brush = Brush.Black,
				Offset = new Point(5, 5),
				Radius = 20f,
				Opacity = 0.1f
			},
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) }
		};
		// Row 0 has Auto height, so it takes the badge's 25 height plus its 10 margin on each
		// side.
		Grid.SetRow(placa, 0);

		var membresia = new Label
		{
			Style = GetResource<Style>("CardPlacaLabel"),
			TextColor = GetResource<Color>("Gray500")
		};
		membresia.SetBinding(Label.TextProperty, "NombreMembresia");
		placa.Content = membresia;
		datos.Children.Add(placa);

		var textos = new VerticalStackLayout
		{
			VerticalOptions = LayoutOptions.End,
			HorizontalOptions = LayoutOptions.Start,
			Margin = new Thickness(20),
			Spacing = 5
		};
		Grid.SetRow(textos, 1);

		var nombre = new Label
		{
			Style = GetResource<Style>("Title2"),
			TextColor = GetResource<Color>("Gray50"),
			FontSize = 15
		};
		nombre.SetBinding(Label.TextProperty, "Nombre");
		textos.Children.Add(nombre);

		var numero = new Label
		{
			Style = GetResource<Style>("Title2"),
			TextColor = GetResource<Color>("Gray50"),
			FontSize = 12
		};
		// A NumeroMembresia of 12345 is shown as "No. Membresía 12345".
		numero.SetBinding(Label.TextProperty, new Binding("NumeroMembresia", stringFormat: "No. Membresía {0}"));
		textos.Children.Add(numero);

		datos.Children.Add(textos);
		contenido.Children.Add(datos);
		tarjeta.Content = contenido;
		contenedor.Children.Add(tarjeta);

		return contenedor;
	}

	private T GetResource<T>(string key)
	{
		object value = null;
		// If the key is missing in both places, or Application.Current is null, the result is
		// default, which is null for Color and Style. A value of the wrong type also gives
		// default.
		if (Resources.TryGetValue(key, out value) || Application.Current?.Resources.TryGetValue(key, out value) == true)
			return value is T resultado ? resultado : default;
		return default;
	}
}
