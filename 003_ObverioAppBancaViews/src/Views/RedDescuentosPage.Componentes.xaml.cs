/*
 * Builds the discount-network page in code: a swipeable card stack with dislike, categories and
 * like buttons, an empty-state label, a floating search-filter panel and a busy overlay, all bound
 * by property name to the page's binding context.
 */
using System.Runtime.InteropServices.JavaScript;
using Obverio.App.Banca.Converters;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Views.Controls;
using Microsoft.Maui.Controls.Shapes;
using TitleBar = Obverio.App.Banca.Views.Controls.TitleBar;

namespace Obverio.App.Banca.Views.Views;
using Controls;
using ViewModels;

public partial class RedDescuentosPage : ContentPageBase
{
	/// <summary>
	/// Card stack built in code; the buttons below follow its drags and swipes.
	/// </summary>
	private SwipeCardView SwipeView;
	private Border BtnDislike;
	private Border BtnCategorias;
	private Border BtnLike;
	private FloatingView FloatingView;

    private T FindResource<T>(string key)
    {
        // Page resources win over application resources; a missing key yields default, such as a
        // null Style.
        if (Resources.TryGetValue(key, out var value) || Application.Current?.Resources.TryGetValue(key, out value) == true)
        {
            // A value found under the key but of another type makes this cast throw
            // InvalidCastException.
            return (T)value;
        }
        return default;
    }

    private void InitializeComponent()
    {
        Resources.Add("VisibilityConverter", new global::Obverio.App.Banca.Converters.VisibilityConverter());
        SetDynamicResource(BackgroundColorProperty, "DefaultPageBackground");
        Title = "RedDescuentosPage";
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);
        Shell.SetNavBarIsVisible(this, false);

        Border CreateActionButton(LayoutOptions horizontalOptions, string colorKey, string icon, EventHandler<TappedEventArgs> tapped)
        {
            var button = new Border
            {
                StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(15) },
                HorizontalOptions = horizontalOptions,
                BackgroundColor = FindResource<Color>(colorKey),
                HeightRequest = 90,
                WidthRequest = 90
            };
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            button.GestureRecognizers.Add(tap);
            button.Content = new Label
            {
                Text = icon,
                FontFamily = "CustomIcon",
                TextColor = FindResource<Color>("Gray50"),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 40
            };
            return button;
        }

        Border CreateFilterBorder(BorderlessPicker picker)
        {
            var border = new Border();
            border.SetDynamicResource(BackgroundColorProperty, "Gray50");
            border.SetDynamicResource(Border.StrokeProperty, "Gray50");
            border.StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(13) };
            picker.SetDynamicResource(Picker.TextColorProperty, "Gray500");
            var stack = new StackLayout();
            stack.Children.Add(picker);
            border.Content = stack;
            return border;
        }

        Label CreateInfoLabel(string text, int row, int column, Thickness margin)
        {
            var label = new Label
            {
                Text = text,
                Style = FindResource<Style>("InfoLabel"),
                Margin = margin,
                HorizontalTextAlignment = TextAlignment.Start
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            return label;
        }

        var rootGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };

        var mainGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star))
        };

        var titleBar = new TitleBar();
        Grid.SetRow(titleBar, 0);
        titleBar.SetValue(TitleBar.TitleProperty, "Red de descuentos");
        titleBar.SetValue(TitleBar.IconFontFamilyProperty, "CustomIcon");
        titleBar.SetValue(TitleBar.IconProperty, "\uE93D");
        titleBar.SetValue(TitleBar.IconColorProperty, Colors.Black);
        titleBar.SetValue(TitleBar.HasIconProperty, true);
        titleBar.SetValue(TitleBar.IconSizeProperty, 22d);
        titleBar.SetBinding(TitleBar.IconTappedCommandProperty, "OpenFilterCommand");
        mainGrid.Children.Add(titleBar);

        var cardsGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(new GridLength(70, GridUnitType.Star)),
                new RowDefinition(new GridLength(30, GridUnitType.Star))),
            Margin = new Thickness(20)
        };
        Grid.SetRow(cardsGrid, 1);
        cardsGrid.SetBinding(IsVisibleProperty, "HasDescuentos");

        SwipeView = new SwipeCardView();
        Grid.SetRow(SwipeView, 0);
        SwipeView.SetBinding(SwipeCardView.ItemsSourceProperty, "Descuentos");
        SwipeView.SetBinding(SwipeCardView.TopItemProperty, "TopDescuento");
        SwipeView.VerticalOptions = LayoutOptions.Fill;
        SwipeView.SetValue(SwipeCardView.SupportedDraggingDirectionsProperty, SwipeCardDirection.Right | SwipeCardDirection.Left);
        SwipeView.SetValue(SwipeCardView.SupportedSwipeDirectionsProperty, SwipeCardDirection.Right | SwipeCardDirection.Left);
        SwipeView.Dragging += SwipeCardView_OnDragging;
        SwipeView.Swiped += SwipeView_OnSwiped;
        SwipeView.SetValue(SwipeCardView.LoopCardsProperty, false);
        SwipeView.SetValue(SwipeCardView.BackCardScaleProperty, 0.5f);
        SwipeView.SetValue(SwipeCardView.ItemTemplateProperty, new DataTemplate(LoadDataTemplate));
        cardsGrid.Children.Add(SwipeView);

        var buttonsGrid = new Grid { Margin = new Thickness(10) };
        Grid.SetRow(buttonsGrid, 1);

        BtnDislike = CreateActionButton(LayoutOptions.Start, "Error600", "\uE92D", BtnDislike_OnTapped);
        buttonsGrid.Children.Add(BtnDislike);

        BtnCategorias = CreateActionButton(LayoutOptions.Center, "Primary500", "\uE94D", BtnCategorias_OnTapped);
        buttonsGrid.Children.Add(BtnCategorias);

        BtnLike = CreateActionButton(LayoutOptions.End, "Success500", "\uE947", BtnLike_OnTapped);
        buttonsGrid.Children.Add(BtnLike);

        cardsGrid.Children.Add(buttonsGrid);
        mainGrid.Children.Add(cardsGrid);

        var emptyLabel = new Label
        {
            Text = "No se encontraron descuentos para mostrar.",
            Style = FindResource<Style>("Subtitle2"),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetRow(emptyLabel, 1);
        emptyLabel.SetBinding(IsVisibleProperty, new Binding("HasDescuentos", converter: FindResource<IValueConverter>("VisibilityConverter")));
        mainGrid.Children.Add(emptyLabel);

        rootGrid.Children.Add(mainGrid);

        FloatingView = new FloatingView();
        FloatingView.SetBinding(FloatingView.IsOpenProperty, new Binding("IsFloatingFilterOpen", BindingMode.TwoWay));
        FloatingView.SetValue(FloatingView.FloatingHeightProperty, 420d);
        FloatingView.BackgroundColor = FindResource<Color>("TranslucidBlack");
        FloatingView.MaximumHeightRequest = 450;

        var filterGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            WidthRequest = 300
        };
        for (var i = 0; i < 10; i++)
        {
            filterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }
        filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        filterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var filterTitle = new Label
        {
            Text = "Flitro de búsqueda",
            Style = FindResource<Style>("TitlePage"),
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 0, 0, 20)
        };
        Grid.SetRow(filterTitle, 0);
        Grid.SetColumnSpan(filterTitle, 3);
        filterGrid.Children.Add(filterTitle);

        filterGrid.Children.Add(CreateInfoLabel("Kms a la redonda", 1, 2, new Thickness(0)));

        var kmsPicker = new BorderlessPicker
        {
            Margin = new Thickness(5, 0, 5, 0),
            FontFamily = "ManropeMedum",
            Title = "Km a la redonda",
            HorizontalTextAlignment = TextAlignment.Center
        };
        kmsPicker.SetBinding(Picker.ItemsSourceProperty, "KmsRedonda");
        kmsPicker.SetBinding(Picker.SelectedItemProperty, "KmsRedondaSeleccionado");
        var kmsBorder = CreateFilterBorder(kmsPicker);
        Grid.SetRow(kmsBorder, 2);
        Grid.SetColumn(kmsBorder, 2);
        filterGrid.Children.Add(kmsBorder);

        var proveedorLabel = CreateInfoLabel("Proveedor", 1, 0, new Thickness(0, 0, 0, 5));
        Grid.SetColumnSpan(proveedorLabel, 2);
        filterGrid.Children.Add(proveedorLabel);

        var proveedorPicker = new BorderlessPicker
        {
            Margin = new Thickness(5, 0, 5, 0),
            ItemDisplayBinding = new Binding("Nombre"),
            Title = "Proveedor",
            HorizontalTextAlignment = TextAlignment.Start
        };
        proveedorPicker.SetBinding(Picker.ItemsSourceProperty, "ProveedoresList");
        proveedorPicker.SetBinding(Picker.SelectedItemProperty, "ProveedorSeleccionado");
        proveedorPicker.SelectedIndexChanged += BorderlessPicker_SelectedIndexProveedor;
        var proveedorBorder = CreateFilterBorder(proveedorPicker);
        proveedorBorder.HeightRequest = 40;
        Grid.SetColumnSpan(proveedorBorder, 2);
        Grid.SetRow(proveedorBorder, 2);
        Grid.SetColumn(proveedorBorder, 0);
        filterGrid.Children.Add(proveedorBorder);

        var categoriasLabel = CreateInfoLabel("Categorías", 3, 0, new Thickness(0, 5));
        Grid.SetColumnSpan(categoriasLabel, 2);
        categoriasLabel.SetBinding(IsVisibleProperty, "IsCategoriasEnable");
        filterGrid.Children.Add(categoriasLabel);

        var categoriaPicker = new BorderlessPicker
        {
            Margin = new Thickness(5, 10, 5, 0),
            ItemDisplayBinding = new Binding("nombre"),
            FontFamily = "ManropeMedum",
            Title = "Categorias",
            HorizontalTextAlignment = TextAlignment.Start
        };
        categoriaPicker.SetBinding(Picker.ItemsSourceProperty, "CategoriaList");
        categoriaPicker.SetBinding(Picker.SelectedItemProperty, "Categoria");
        categoriaPicker.SetBinding(IsVisibleProperty, "IsCategoriasEnable");
        categoriaPicker.SelectedIndexChanged += BorderlessPicker_SelectedIndexCategoria;
        var categoriaBorder = CreateFilterBorder(categoriaPicker);
        categoriaBorder.HeightRequest = 40;
        Grid.SetRow(categoriaBorder, 4);
        Grid.SetColumn(categoriaBorder, 0);
        Grid.SetColumnSpan(categoriaBorder, 3);
        categoriaBorder.SetBinding(IsVisibleProperty, "IsCategoriasEnable");
        filterGrid.Children.Add(categoriaBorder);

        var subCategoriasLabel = CreateInfoLabel("Subcategorías", 5, 0, new Thickness(0));
        subCategoriasLabel.SetBinding(IsVisibleProperty, "IsSubCategoriasEnable");
        filterGrid.Children.Add(subCategoriasLabel);

        var subCategoriaPicker = new BorderlessPicker
        {
            Margin = new Thickness(5, 10, 5, 0),
            ItemDisplayBinding = new Binding("Nombre"),
            FontFamily = "ManropeMedum",
            Title = "Subcategoría",
            HorizontalTextAlignment = TextAlignment.Start
        };
        subCategoriaPicker.SetBinding(Picker.ItemsSourceProperty, "SubCategoriasList");
        subCategoriaPicker.SetBinding(Picker.SelectedItemProperty, "SubCategoriaSeleccionada");
        subCategoriaPicker.SetBinding(IsVisibleProperty, "IsSubCategoriasEnable");
        var subCategoriaBorder = CreateFilterBorder(subCategoriaPicker);
        subCategoriaBorder.HeightRequest = 40;
        Grid.SetRow(subCategoriaBorder, 6);
        Grid.SetColumn(subCategoriaBorder, 0);
        Grid.SetColumnSpan(subCategoriaBorder, 3);
        subCategoriaBorder.SetBinding(IsVisibleProperty, "IsSubCategoriasEnable");
        filterGrid.Children.Add(subCategoriaBorder);

        var comercioEntry = new OutlinedEntry
        {
            Margin = new Thickness(0, 10, 40, 0),
            Style = FindResource<Style>("FormControl")
        };
        Grid.SetRow(comercioEntry, 7);
        Grid.SetColumnSpan(comercioEntry, 3);
        comercioEntry.SetBinding(OutlinedEntry.TextProperty, "NombreComercio");
        comercioEntry.SetValue(OutlinedEntry.PlaceholderProperty, "Introduce un comercio");
        filterGrid.Children.Add(comercioEntry);

        var mapIcon = new Label
        {
            Text = "\uE954",
            FontFamily = "CustomIcon",
            TextColor = FindResource<Color>("Gray500"),
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill,
            FontSize = 30,
            HorizontalTextAlignment = TextAlignment.End,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetRow(mapIcon, 7);
        Grid.SetColumn(mapIcon, 3);
        var mapTap = new TapGestureRecognizer();
        mapTap.SetBinding(TapGestureRecognizer.CommandProperty, "OpenMapCommand");
        mapIcon.GestureRecognizers.Add(mapTap);
        filterGrid.Children.Add(mapIcon);

        var searchButton = new Button
        {
            Margin = new Thickness(0, 10, 0, 0),
            Text = "Buscar",
            Style = FindResource<Style>("Btn-Primary")
        };
        Grid.SetRow(searchButton, 8);
        Grid.SetColumnSpan(searchButton, 3);
        searchButton.SetBinding(Button.CommandProperty, "SearchCommand");
        filterGrid.Children.Add(searchButton);

        var cancelButton = new Button
        {
            Margin = new Thickness(0, 10, 0, 0),
            Text = "Cancelar",
            Style = FindResource<Style>("Btn-Cancel")
        };
        Grid.SetRow(cancelButton, 9);
        Grid.SetColumnSpan(cancelButton, 3);
        cancelButton.SetBinding(Button.CommandProperty, "CancelFilterCommand");
        filterGrid.Children.Add(cancelButton);

        FloatingView.SetValue(FloatingView.ContentProperty, filterGrid);
        rootGrid.Children.Add(FloatingView);

        var loading = new Loading();
        loading.SetBinding(IsVisibleProperty, "IsBusy");
        rootGrid.Children.Add(loading);

        Content = rootGrid;
    }
}
