/*
 * Builds in code the template for one contact row on the transfer page and returns it as a
 * ViewCell holding a SwipeView. The visible part binds the item's Nombre and Clabe. Swiping
 * reveals an "Eliminar" action that runs RemoveContactCommand from the page's
 * TransferenciaViewModel, passing the row's own item as the parameter. Colors and styles read
 * through FindResource are fixed when the row is built, while those set with SetDynamicResource
 * follow later resource changes.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Obverio.App.Banca.Views.ViewModels;

namespace Obverio.App.Banca.Views;

public partial class TransferenciaPage : ContentPage
{
	private sealed partial class dj
	{
		/// <summary>
		/// The return type is object to fit the Func&lt;object&gt; that a DataTemplate constructor
		/// accepts. Each call builds a new cell and view tree, so rows share no views.
		/// </summary>
		internal object LoadDataTemplate()
		{
			var cell = new ViewCell();
			var swipeView = new SwipeView();

			var removeItemView = new SwipeItemView();
			// The command lives on the view model, not on the item, so the binding walks up to the
			// first ancestor whose BindingContext is a TransferenciaViewModel. With no such
			// ancestor, the swipe item has no command.
			removeItemView.SetBinding(SwipeItemView.CommandProperty, new Binding(
				"RemoveContactCommand",
				source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(TransferenciaViewModel))));
			// Path "." passes the row's whole binding context, so the command receives the exact
			// item to remove.
			removeItemView.SetBinding(SwipeItemView.CommandParameterProperty, new Binding("."));

			var removeGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = FindResource<Color>("White"),
			};

			var removeBorder = new Border
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Margin = new Thickness(0, 5),
				StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(12, 12, 12, 12) },
			};
			removeBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "Error");
			removeBorder.SetDynamicResource(Border.StrokeProperty, "Gray50");

			var removeStack = new HorizontalStackLayout
			{
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.Center,
				Spacing = 10,
				Margin = new Thickness(15, 15),
			};

			var removeIcon = new Label
			{
				Text = "\uE92D",
				FontFamily = "CustomIcon",
				VerticalOptions = LayoutOptions.Center,
				FontSize = 16,
				HorizontalOptions = LayoutOptions.Start,
			};
			removeIcon.SetDynamicResource(Label.TextColorProperty, "Gray50");
			removeStack.Children.Add(removeIcon);

			var removeLabel = new Label
			{
				Text = "Eliminar",
				Style = FindResource<Style>("Subtitle3"),
				TextColor = FindResource<Color>("Gray50"),
				FontSize = 13,
			};
			removeStack.Children.Add(removeLabel);

			removeBorder.Content = removeStack;
			removeGrid.Children.Add(removeBorder);
			removeItemView.Content = removeGrid;

			var rightItems = new SwipeItems();
			rightItems.Add(removeItemView);
			// Items in RightItems are revealed when the row is swiped from right to left.
			swipeView.RightItems = rightItems;

			var contentGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = FindResource<Color>("White"),
			};

			var contactBorder = new Border
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				Margin = new Thickness(0, 5),
				StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(12, 12, 12, 12) },
			};
			contactBorder.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray50");
			contactBorder.SetDynamicResource(Border.StrokeProperty, "Gray50");

			var mainContent = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				Margin = new Thickness(15, 15),
			};

			var infoGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				RowDefinitions = new RowDefinitionCollection(
					new RowDefinition(GridLength.Auto),
					new RowDefinition(GridLength.Auto)),
				ColumnDefinitions = new ColumnDefinitionCollection(
					new ColumnDefinition(GridLength.Star),
					new ColumnDefinition(GridLength.Auto)),
				ColumnSpacing = 10,
			};

			var nameLabel = new Label();
			Grid.SetRow(nameLabel, 0);
			Grid.SetColumn(nameLabel, 0);
			// The name spans both columns of row 0. The Clabe below takes only the star column.
			Grid.SetColumnSpan(nameLabel, 2);
			nameLabel.SetBinding(Label.TextProperty, new Binding("Nombre"));
			nameLabel.Style = FindResource<Style>("Title2");
			nameLabel.FontSize = 15;
			infoGrid.Children.Add(nameLabel);

			var clabeLabel = new Label();
			Grid.SetRow(clabeLabel, 1);
			Grid.SetColumn(clabeLabel, 0);
			clabeLabel.SetBinding(Label.TextProperty, new Binding("Clabe"));
			clabeLabel.Style = FindResource<Style>("Subtitle3");
			clabeLabel.FontSize = 13;
			infoGrid.Children.Add(clabeLabel);

			mainContent.Children.Add(infoGrid);

			var arrowIcon = new Label
			{
				Text = "\uE929",
				FontFamily = "CustomIcon",
				VerticalOptions = LayoutOptions.Center,
				FontSize = 16,
				HorizontalOptions = LayoutOptions.End,
			};
			arrowIcon.SetDynamicResource(Label.TextColorProperty, "Gray300");
			// mainContent has no rows or columns, so the arrow shares its one cell with infoGrid
			// and sits at the right edge because of End.
			mainContent.Children.Add(arrowIcon);

			contactBorder.Content = mainContent;
			contentGrid.Children.Add(contactBorder);
			swipeView.Content = contentGrid;

			cell.View = swipeView;
			return cell;
		}

		static T? FindResource<T>(string key) where T : class
		{
			// Only application-level resources are searched. A missing application, a missing key
			// or a value of the wrong type gives null instead of throwing.
			if (Application.Current?.Resources is { } resources
				&& resources.TryGetValue(key, out var value)
				&& value is T typed)
				return typed;
			return null;
		}
	}
}
