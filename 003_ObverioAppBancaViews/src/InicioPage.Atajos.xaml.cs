/*
 * Builds the view for one templated item: a vertical stack holding a 50×50 rounded tile with an
 * image bound to "Imagen", and under it a small label bound to "Nombre". Colors and the label
 * style are looked up by key through LookupStaticResource, which searches parentValues before the
 * application resources.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Application = Microsoft.Maui.Controls.Application;
using Brush = Microsoft.Maui.Controls.Brush;
using IView = Microsoft.Maui.IView;
using Style = Microsoft.Maui.Controls.Style;

namespace Obverio.App.Banca.Views;

public partial class InicioPage : ContentPageBase
{
	private sealed partial class cq
	{
		internal object LoadDataTemplate()
		{
			StackLayout stackLayout = new StackLayout();
			stackLayout.Orientation = StackOrientation.Vertical;
			stackLayout.Padding = new Thickness(0.0, 10.0);
			stackLayout.HeightRequest = 100.0;
			stackLayout.HorizontalOptions = LayoutOptions.Fill;
			stackLayout.VerticalOptions = LayoutOptions.Center;

			Border border = new Border();
			border.BackgroundColor = (Color)LookupStaticResource("Gray100");
			border.StrokeThickness = 1.0;
			// Stroke and background both use "Gray100", so the 1-unit outline blends into the
			// fill.
			border.Stroke = (Brush)new SolidColorBrush((Color)LookupStaticResource("Gray100"));
			border.Padding = new Thickness(5.0, 10.0);
			border.VerticalOptions = LayoutOptions.End;
			border.HeightRequest = 50.0;
			border.WidthRequest = 50.0;

			RoundRectangle roundRectangle = new RoundRectangle();
			roundRectangle.CornerRadius = new CornerRadius(10.0);
			border.StrokeShape = roundRectangle;

			Image image = new Image();
			// The binding has no explicit Source, so "Imagen" is read from the BindingContext the
			// template content receives.
			image.SetBinding(Image.SourceProperty, new Binding("Imagen"));
			image.Margin = new Thickness(0.0, 0.0, 0.0, 0.0);
			border.Content = image;
			stackLayout.Children.Add((IView)border);

			Label label = new Label();
			label.VerticalOptions = LayoutOptions.Start;
			label.HorizontalOptions = LayoutOptions.Center;
			label.Style = (Style)LookupStaticResource("Title3");
			label.FontSize = 10.0;
			label.SetBinding(Label.TextProperty, new Binding("Nombre"));
			stackLayout.Children.Add((IView)label);

			return stackLayout;
		}

		/// <summary>
		/// The first match wins, so a key in parentValues shadows the same key in application
		/// resources. A missing key throws instead of returning null.
		/// </summary>
		private object LookupStaticResource(string key)
		{
			foreach (object parent in parentValues)
			{
				// Entries that are not VisualElement are skipped.
				if (parent is VisualElement element && element.Resources.TryGetValue(key, out object value))
				{
					return value;
				}
			}
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object applicationValue))
			{
				return applicationValue;
			}
			throw new KeyNotFoundException($"StaticResource not found for key {key}");
		}
	}
}
