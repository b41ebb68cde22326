/*
 * Builds a personal-data enrollment form in code and binds every control to the view model handed
 * to the constructor. The form sits in a scrolling grid under a title bar, with the Continuar
 * button bound to ContinuarCommand. Tapping the activity box runs MostrarBuscadorActividadCommand.
 * A drawer, opened and closed through the two-way IsOpenBuscadorActividad binding, holds a
 * FilterText search entry and a list whose selection sets ActividadEconomicaSeleccionada, which
 * the box then shows. A Loading overlay bound to IsBusy is added to the root grid last, so it
 * draws above the form and the drawer.
 */
#nullable disable
namespace Obverio.App.Banca.Views.Enrolamiento;

using global::Microsoft.Maui;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Internals;
using global::Microsoft.Maui.Controls.Shapes;
using global::Microsoft.Maui.Controls.Xaml;
using global::Microsoft.Maui.Graphics;
using DrawerView = global::Obverio.App.Banca.Views.Views.Controls.DrawerView;
using Loading = global::Obverio.App.Banca.Views.Controls.Loading;
using OutlinedDatePicker = global::Obverio.App.Banca.Views.Controls.OutlinedDatePicker;
using OutlinedEntry = global::Obverio.App.Banca.Views.Controls.OutlinedEntry;
using OutlinedPicker = global::Obverio.App.Banca.Views.Controls.OutlinedPicker;
using TitleBar = global::Obverio.App.Banca.Views.Controls.TitleBar;
using VisibilityConverter = global::Obverio.App.Banca.Converters.VisibilityConverter;

[XamlFilePath("Views\\Enrolamiento\\DatosPersonalesPage.xaml")]
public partial class DatosPersonalesPage : ContentPage
{
	/// <summary>
	/// The page's single binding source; every binding path below is resolved against it.
	/// </summary>
	private readonly global::Obverio.App.Banca.Views.ViewModels.Enrolamiento.DatosPersonalesViewModel _viewModel;

	/// <summary>
	/// These fields are assigned only inside InitializeComponent, which also registers each one in
	/// the page's NameScope under its own name and copies that name into StyleId when none is set.
	/// </summary>
	private DatosPersonalesPage Root;
	private OutlinedEntry EntryNombres;
	private OutlinedEntry EntryApellidoPaterno;
	private OutlinedEntry EntryApellidoMaterno;
	private OutlinedDatePicker EntryFechaNacimiento;
	private OutlinedEntry EntryNacionalidad;
	private OutlinedEntry EntryCurp;
	private OutlinedEntry EntryNoIdentificacion;
	private OutlinedEntry EntryPaisResidencia;
	private OutlinedEntry EntryCodigoPostal;
	private OutlinedEntry EntryMunicipio;
	private OutlinedEntry EntryEstado;
	private OutlinedEntry EntryCalle;
	private OutlinedEntry EntryNoExterior;
	private OutlinedEntry EntryNoInterior;
	private Border MainBorder;
	private OutlinedEntry EntrySimilitudFacial;
	private DrawerView BuscarActividadEconomica;

	public DatosPersonalesPage(global::Obverio.App.Banca.Views.ViewModels.Enrolamiento.DatosPersonalesViewModel viewModel)
	{
		_viewModel = viewModel;
		// Controls created in InitializeComponent inherit this context once they join the page's
		// tree.
		BindingContext = _viewModel;
		InitializeComponent();
	}

	protected override void OnAppearing()
	{
		base.OnAppearing();
		// Loads the nationality catalog; the pickers stay empty until this runs.
		_viewModel.RefreshCommand.Execute(null);
	}

	/// <summary>
	/// StaticResource checks the page's Resources first and then Application.Current.Resources,
	/// whose indexer throws if the key exists in neither. The form grid gets 37 Auto rows plus one
	/// Star row (rows 0 to 36, then 37). The button in row 37 uses VerticalOptions End, so it sits
	/// at the bottom of the remaining space. The three gender radio buttons post "M", "F" or "NB"
	/// to Genero.
	/// </summary>
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(Root))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryNombres))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryApellidoPaterno))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryApellidoMaterno))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryFechaNacimiento))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryNacionalidad))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryCurp))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryNoIdentificacion))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryPaisResidencia))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryCodigoPostal))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryMunicipio))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryEstado))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryCalle))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryNoExterior))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntryNoInterior))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(MainBorder))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(EntrySimilitudFacial))]
	[global::System.Diagnostics.CodeAnalysis.MemberNotNull(nameof(BuscarActividadEconomica))]
	private void InitializeComponent()
	{
		var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
		NameScope.SetNameScope(this, nameScope);

		void Register(string name, Element element)
		{
			nameScope.RegisterName(name, element);
			if (element.StyleId is null)
			{
				element.StyleId = name;
			}
		}

		object StaticResource(string key)
		{
			if (Resources.TryGetValue(key, out var value))
			{
				return value;
			}
			return Application.Current.Resources[key];
		}

		void AddControlLabel(Grid grid, string text, int row, int column = 0)
		{
			var label = new Label { Text = text, Style = (Style)StaticResource("ControlLabel") };
			Grid.SetRow(label, row);
			Grid.SetColumn(label, column);
			grid.Children.Add(label);
		}

		void AddEntry(Grid grid, OutlinedEntry entry, int row, int column, string path, BindingMode mode, string placeholder, Keyboard keyboard)
		{
			Grid.SetRow(entry, row);
			Grid.SetColumn(entry, column);
			entry.SetBinding(OutlinedEntry.TextProperty, new Binding(path, mode));
			entry.SetValue(OutlinedEntry.PlaceholderProperty, placeholder);
			entry.SetValue(OutlinedEntry.KeyboardProperty, keyboard);
			entry.Style = (Style)StaticResource("FormControl");
			grid.Children.Add(entry);
		}

		Root = this;
		Register("Root", this);

		SetDynamicResource(BackgroundColorProperty, "DefaultPageBackground");
		NavigationPage.SetHasNavigationBar(this, false);
		Title = "DatosPersonalesPage";
		Shell.SetNavBarIsVisible(this, false);
		Resources.Add("VisibilityConverter", new global::Obverio.App.Banca.Converters.VisibilityConverter());

		var rootGrid = new Grid
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill
		};

		var pageGrid = new Grid
		{
			RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) }
		};

		var titleBar = new TitleBar();
		Grid.SetRow(titleBar, 0);
		titleBar.SetValue(TitleBar.TitleProperty, "");
		pageGrid.Children.Add(titleBar);

		var scrollView = new ScrollView();
		Grid.SetRow(scrollView, 1);

		var formGrid = new Grid
		{
			RowSpacing = 10,
			Margin = new Thickness(22, 0)
		};
		for (int i = 0; i < 37; i++)
		{
			formGrid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
		}
		formGrid.RowDefinitions.Add(new RowDefinition(GridLength.Star));
		Grid.SetRow(formGrid, 1);

		var titleLabel = new Label
		{
			Margin = new Thickness(0, 0, 0, 20),
			Style = (Style)StaticResource("Title2"),
			Text = "Datos Personales"
		};
		Grid.SetRow(titleLabel, 0);
		formGrid.Children.Add(titleLabel);

		AddControlLabel(formGrid, "Nombres", 1);
		EntryNombres = new OutlinedEntry();
		Register("EntryNombres", EntryNombres);
		AddEntry(formGrid, EntryNombres, 2, 0, "Nombres", BindingMode.TwoWay, "Ingresa tu nombre", Keyboard.Text);

		AddControlLabel(formGrid, "Apellido Paterno", 3);
		EntryApellidoPaterno = new OutlinedEntry();
		Register("EntryApellidoPaterno", EntryApellidoPaterno);
		AddEntry(formGrid, EntryApellidoPaterno, 4, 0, "APaterno", BindingMode.TwoWay, "Ingresa tu apellido paterno", Keyboard.Text);

		AddControlLabel(formGrid, "Apellido Materno", 5);
		EntryApellidoMaterno = new OutlinedEntry();
		Register("EntryApellidoMaterno", EntryApellidoMaterno);
		AddEntry(formGrid, EntryApellidoMaterno, 6, 0, "AMaterno", BindingMode.TwoWay, "Ingresa tu apellido materno", Keyboard.Text);

		AddControlLabel(formGrid, "Fecha de Nacimiento", 7);
		var birthDatePicker = new OutlinedDatePicker();
		EntryFechaNacimiento = birthDatePicker;
		Register("EntryFechaNacimiento", birthDatePicker);
		Grid.SetRow(birthDatePicker, 8);
		birthDatePicker.SetBinding(OutlinedDatePicker.DateProperty, new Binding("FechaNacimiento", BindingMode.TwoWay));
		birthDatePicker.Style = (Style)StaticResource("DatePickerControl");
		formGrid.Children.Add(birthDatePicker);

		AddControlLabel(formGrid, "Género", 9);
		var genderLayout = new HorizontalStackLayout { HorizontalOptions = LayoutOptions.StartAndExpand };
		Grid.SetRow(genderLayout, 10);
		RadioButtonGroup.SetGroupName(genderLayout, "Genero");
		genderLayout.SetBinding(RadioButtonGroup.SelectedValueProperty, new Binding("Genero", BindingMode.TwoWay));

		void AddGenderOption(string value, string text)
		{
			genderLayout.Children.Add(new RadioButton { Value = value });
			genderLayout.Children.Add(new Label
			{
				Text = text,
				TextColor = (Color)StaticResource("Gray500"),
				Margin = new Thickness(0, 5, 5, 0),
				FontSize = 16d
			});
		}

		AddGenderOption("M", "Masculino");
		AddGenderOption("F", "Femenino");
		AddGenderOption("NB", "No Binario");
		formGrid.Children.Add(genderLayout);

		AddControlLabel(formGrid, "Lugar de nacimiento", 11);
		var birthCountryPicker = new OutlinedPicker();
		Grid.SetRow(birthCountryPicker, 12);
		birthCountryPicker.SetBinding(OutlinedPicker.ItemSourceProperty, new Binding("PaisNacionalidad"));
		birthCountryPicker.SetBinding(OutlinedPicker.SelectedItemProperty, new Binding("PaisNacionalidadSeleccionado", BindingMode.TwoWay));
		birthCountryPicker.SetValue(OutlinedPicker.ItemDisplayBindingProperty, "Pais");
		birthCountryPicker.SetValue(OutlinedPicker.TitleProperty, "Seleccione una opción...");
		formGrid.Children.Add(birthCountryPicker);

		AddControlLabel(formGrid, "Nacionalidad", 13);
		EntryNacionalidad = new OutlinedEntry();
		Register("EntryNacionalidad", EntryNacionalidad);
		AddEntry(formGrid, EntryNacionalidad, 14, 0, "Nacionalidad", BindingMode.Default, "Ingresa tu nacionalidad", Keyboard.Text);

		AddControlLabel(formGrid, "CURP", 15);
		EntryCurp = new OutlinedEntry();
		Register("EntryCurp", EntryCurp);
		AddEntry(formGrid, EntryCurp, 16, 0, "Curp", BindingMode.TwoWay, "Ingresa tu CURP", Keyboard.Text);
		EntryCurp.SetValue(OutlinedEntry.MaxLengthProperty, 18);

		AddControlLabel(formGrid, "No. Identificación", 17);
		EntryNoIdentificacion = new OutlinedEntry();
		Register("EntryNoIdentificacion", EntryNoIdentificacion);
		AddEntry(formGrid, EntryNoIdentificacion, 18, 0, "NoIdentificacion", BindingMode.TwoWay, "Ingresa tu No. Identificación", Keyboard.Numeric);
		EntryNoIdentificacion.SetValue(OutlinedEntry.MaxLengthProperty, 13);

		AddControlLabel(formGrid, "País de residencia", 19);
		EntryPaisResidencia = new OutlinedEntry();
		Register("EntryPaisResidencia", EntryPaisResidencia);
		AddEntry(formGrid, EntryPaisResidencia, 20, 0, "PaisResidencia", BindingMode.TwoWay, "Ingresa tu País de residencia", Keyboard.Text);

		AddControlLabel(formGrid, "Código postal", 21);
		EntryCodigoPostal = new OutlinedEntry();
		Register("EntryCodigoPostal", EntryCodigoPostal);
		AddEntry(formGrid, EntryCodigoPostal, 22, 0, "Cp", BindingMode.TwoWay, "Ingresa tu Código postal", Keyboard.Numeric);
		EntryCodigoPostal.SetValue(OutlinedEntry.MaxLengthProperty, 5);

		AddControlLabel(formGrid, "Municipio", 23);
		EntryMunicipio = new OutlinedEntry();
		Register("EntryMunicipio", EntryMunicipio);
		AddEntry(formGrid, EntryMunicipio, 24, 0, "Municipio", BindingMode.TwoWay, "Ingresa tu Municipio", Keyboard.Text);

		AddControlLabel(formGrid, "Estado", 25);
		EntryEstado = new OutlinedEntry();
		Register("EntryEstado", EntryEstado);
		AddEntry(formGrid, EntryEstado, 26, 0, "Estado", BindingMode.TwoWay, "Ingresa tu Estado", Keyboard.Text);

		AddControlLabel(formGrid, "Colonia", 27);
		var neighborhoodPicker = new OutlinedPicker();
		Grid.SetRow(neighborhoodPicker, 28);
		neighborhoodPicker.SetBinding(OutlinedPicker.ItemSourceProperty, new Binding("Colonias"));
		neighborhoodPicker.SetValue(OutlinedPicker.TitleProperty, "Seleccione una opción...");
		neighborhoodPicker.SetBinding(OutlinedPicker.SelectedItemProperty, new Binding("Colonia", BindingMode.TwoWay));
		formGrid.Children.Add(neighborhoodPicker);

		AddControlLabel(formGrid, "Calle", 29);
		EntryCalle = new OutlinedEntry();
		Register("EntryCalle", EntryCalle);
		AddEntry(formGrid, EntryCalle, 30, 0, "Calle", BindingMode.TwoWay, "Ingresa tu Calle", Keyboard.Text);

		var numberGrid = new Grid
		{
			RowDefinitions = { new RowDefinition(GridLength.Star), new RowDefinition(GridLength.Star) },
			ColumnDefinitions = { new ColumnDefinition(GridLength.Star), new ColumnDefinition(GridLength.Star) }
		};
		Grid.SetRow(numberGrid, 31);

		AddControlLabel(numberGrid, "No. exterior", 0, 0);
		EntryNoExterior = new OutlinedEntry();
		Register("EntryNoExterior", EntryNoExterior);
		AddEntry(numberGrid, EntryNoExterior, 1, 0, "NoExt", BindingMode.TwoWay, "No. exterior", Keyboard.Numeric);

		AddControlLabel(numberGrid, "No. interior", 0, 1);
		EntryNoInterior = new OutlinedEntry();
		Register("EntryNoInterior", EntryNoInterior);
		AddEntry(numberGrid, EntryNoInterior, 1, 1, "NoInt", BindingMode.TwoWay, "No. interior", Keyboard.Text);

		formGrid.Children.Add(numberGrid);

		AddControlLabel(formGrid, "Actividad", 33);

		var activityBorder = new Border
		{
			Padding = new Thickness(0),
			HeightRequest = 60d,
			StrokeThickness = 1d,
			Background = Brush.White,
			StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(12) }
		};
		MainBorder = activityBorder;
		Register("MainBorder", activityBorder);
		Grid.SetRow(activityBorder, 34);
		activityBorder.SetDynamicResource(Border.StrokeProperty, "Gray100");

		var tapGesture = new TapGestureRecognizer();
		tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("MostrarBuscadorActividadCommand"));
		activityBorder.GestureRecognizers.Add(tapGesture);

		var activityLayout = new StackLayout { VerticalOptions = LayoutOptions.Center };

		var activityPlaceholder = new Label
		{
			Text = "Seleccione una opción...",
			FontSize = 18d,
			VerticalOptions = LayoutOptions.Center,
			Margin = new Thickness(10, 0, 0, 0)
		};
		activityPlaceholder.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleActividadSeleccionada", converter: (IValueConverter)StaticResource("VisibilityConverter")));
		activityPlaceholder.SetDynamicResource(Label.TextColorProperty, "Gray200");
		activityLayout.Children.Add(activityPlaceholder);

		var selectedActivity = new Label
		{
			FontSize = 18d,
			VerticalOptions = LayoutOptions.Center,
			Margin = new Thickness(10, 0, 0, 0)
		};
		selectedActivity.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisibleActividadSeleccionada"));
		selectedActivity.SetBinding(Label.TextProperty, new Binding("ActividadEconomicaSeleccionada.Actividad"));
		selectedActivity.SetDynamicResource(Label.TextColorProperty, "Gray900");
		activityLayout.Children.Add(selectedActivity);

		activityBorder.Content = activityLayout;
		formGrid.Children.Add(activityBorder);

		AddControlLabel(formGrid, "Similitud facial", 35);
		EntrySimilitudFacial = new OutlinedEntry();
		Register("EntrySimilitudFacial", EntrySimilitudFacial);
		AddEntry(formGrid, EntrySimilitudFacial, 36, 0, "SimilitudFacial", BindingMode.TwoWay, "Similitud facial", Keyboard.Text);
		EntrySimilitudFacial.IsEnabled = false;

		var continueButton = new Button
		{
			VerticalOptions = LayoutOptions.End,
			Margin = new Thickness(0, 0, 0, 38),
			Text = "Continuar",
			Style = (Style)StaticResource("Btn-Primary")
		};
		Grid.SetRow(continueButton, 37);
		continueButton.SetBinding(Button.CommandProperty, new Binding("ContinuarCommand"));
		formGrid.Children.Add(continueButton);

		scrollView.Content = formGrid;
		pageGrid.Children.Add(scrollView);
		rootGrid.Children.Add(pageGrid);

		var activityDrawer = new DrawerView();
		BuscarActividadEconomica = activityDrawer;
		Register("BuscarActividadEconomica", activityDrawer);
		activityDrawer.SetValue(DrawerView.MinimezedHeightProperty, 460d);
		activityDrawer.SetValue(DrawerView.CanMaximizeProperty, false);
		activityDrawer.SetValue(DrawerView.TitleTextProperty, "");
		activityDrawer.SetBinding(DrawerView.IsOpenProperty, new Binding("IsOpenBuscadorActividad", BindingMode.TwoWay));

		var drawerGrid = new Grid
		{
			RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star) },
			HeightRequest = 480d,
			VerticalOptions = LayoutOptions.Start
		};

		var searchEntry = new OutlinedEntry
		{
			Margin = new Thickness(10, 5, 10, 10)
		};
		Grid.SetRow(searchEntry, 0);
		searchEntry.SetValue(OutlinedEntry.HasClearButtonProperty, false);
		searchEntry.Style = (Style)StaticResource("FormControl");
		searchEntry.SetValue(OutlinedEntry.PlaceholderProperty, "Buscar");
		searchEntry.SetValue(OutlinedEntry.IsIconVisibleProperty, true);
		searchEntry.SetValue(OutlinedEntry.IconProperty, "\ue997");
		searchEntry.SetValue(OutlinedEntry.IconFontFamilyProperty, "CustomIcon");
		searchEntry.SetDynamicResource(OutlinedEntry.IconColorProperty, "Gray500");
		searchEntry.SetBinding(OutlinedEntry.TextProperty, new Binding("FilterText"));
		drawerGrid.Children.Add(searchEntry);

		var activityList = new ListView
		{
			HorizontalOptions = LayoutOptions.Fill,
			VerticalOptions = LayoutOptions.Fill,
			HasUnevenRows = true,
			SeparatorVisibility = SeparatorVisibility.None,
			SelectionMode = ListViewSelectionMode.Single,
			Margin = new Thickness(10, 0, 10, 5),
			BackgroundColor = Colors.White
		};
		Grid.SetRow(activityList, 1);
		activityList.SetBinding(ListView.ItemsSourceProperty, new Binding("ActividadesEconomicas"));
		activityList.SetBinding(ListView.SelectedItemProperty, new Binding("ActividadEconomicaSeleccionada"));

		var itemTemplate = new DataTemplate();
		var templateLoader = new dl();
		templateLoader.parentValues = new object[] { itemTemplate, activityList, drawerGrid, activityDrawer, rootGrid, this };
		templateLoader.root = this;
		itemTemplate.LoadTemplate = templateLoader.LoadDataTemplate;
		activityList.ItemTemplate = itemTemplate;
		drawerGrid.Children.Add(activityList);

		activityDrawer.SetValue(DrawerView.DrawerContentProperty, drawerGrid);
		rootGrid.Children.Add(activityDrawer);

		var loading = new Loading();
		loading.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy"));
		rootGrid.Children.Add(loading);

		Content = rootGrid;
	}

	/// <summary>
	/// Row of the economic-activity list: the activity's name.
	/// </summary>
	private sealed class dl
	{
		/// <summary>
		/// Holds, in order, the item template, the list, the drawer grid, the drawer, the root grid
		/// and the page.
		/// </summary>
		internal object[] parentValues;

		internal DatosPersonalesPage root;

		/// <summary>
		/// Called by the DataTemplate whenever the ListView builds a row, returning a new ViewCell
		/// and Label each time.
		/// </summary>
		internal object LoadDataTemplate()
		{
			var label = new Label
			{
				FontSize = 16d,
				Margin = new Thickness(10)
			};
			// The path is relative to each list item, the same Actividad property the
			// selected-activity label reads.
			label.SetBinding(Label.TextProperty, new Binding("Actividad"));
			label.SetDynamicResource(Label.TextColorProperty, "Gray900");
			return new ViewCell { View = label };
		}
	}
}
