/*
 * Builds the enrollment form page in code and binds each field to the view model's OnBoarding
 * data. Siguiente runs the terms command, the terms and SMS drawers open and close through two-way
 * bound view model flags, and a loading overlay follows IsBusy.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Views.Controls;
using Obverio.App.Banca.Views.ViewModels.Enrolamiento;
using TitleBar = Obverio.App.Banca.Views.Controls.TitleBar;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;
public partial class FormularioMembresiaPage : ContentPageBase
{
    private readonly FormularioMembresiaViewModel _viewModel;

    private OutlinedEntry EntryName;
    private OutlinedEntry EntryFirstLastName;
    private OutlinedEntry EntrySecondLastName;
    private OutlinedEntry EntryEmail;
    private OutlinedEntry EntryStreet;
    private OutlinedEntry EntryNumberExt;
    private OutlinedEntry EntryTown;
    private OutlinedEntryMask Entrydate;
    private DrawerView TerminosPopup;

    public FormularioMembresiaPage(FormularioMembresiaViewModel viewModel)
    {
        _viewModel = viewModel;
        BindingContext = _viewModel;
        InitializeComponent();
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        // Loads the country codes and the customer's data for the model passed on navigation.
        _viewModel.RefreshCommand.Execute(null);
    }

    /// <summary>
    /// Registers the nine named controls in the page's name scope, then stacks the form, both
    /// drawers and the loading overlay in one root grid, where later children draw above earlier
    /// ones.
    /// </summary>
    private void InitializeComponent()
    {
        EntryName = new OutlinedEntry();
        EntryFirstLastName = new OutlinedEntry();
        EntrySecondLastName = new OutlinedEntry();
        EntryEmail = new OutlinedEntry();
        EntryStreet = new OutlinedEntry();
        EntryNumberExt = new OutlinedEntry();
        EntryTown = new OutlinedEntry();
        Entrydate = new OutlinedEntryMask();
        TerminosPopup = new DrawerView();

        INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
        NameScope.SetNameScope(this, nameScope);
        RegisterElementName(nameScope, "EntryName", EntryName);
        RegisterElementName(nameScope, "EntryFirstLastName", EntryFirstLastName);
        RegisterElementName(nameScope, "EntrySecondLastName", EntrySecondLastName);
        RegisterElementName(nameScope, "EntryEmail", EntryEmail);
        RegisterElementName(nameScope, "EntryStreet", EntryStreet);
        RegisterElementName(nameScope, "EntryNumberExt", EntryNumberExt);
        RegisterElementName(nameScope, "EntryTown", EntryTown);
        RegisterElementName(nameScope, "Entrydate", Entrydate);
        RegisterElementName(nameScope, "TerminosPopup", TerminosPopup);

        SetDynamicResource(VisualElement.BackgroundColorProperty, "DefaultPageBackground");
        Title = "FormularioMembresiaPage";
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);
        Shell.SetFlyoutBehavior(this, FlyoutBehavior.Disabled);

        var rootGrid = new Grid
        {
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.Fill
        };

        var contentGrid = new Grid
        {
            RowDefinitions = new RowDefinitionCollection(
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star))
        };

        var titleBar = new TitleBar
        {
            IsVisibleSettings = true,
            Title = "Datos Personales"
        };
        Grid.SetRow(titleBar, 0);
        contentGrid.Children.Add(titleBar);

        var formScrollView = new ScrollView();
        Grid.SetRow(formScrollView, 1);

        var formLayout = new StackLayout
        {
            Margin = new Thickness(24, 24, 24, 0)
        };

        void AddControlLabel(string text)
        {
            var label = new Label
            {
                Text = text,
                Style = FindStaticResource<Style>("ControlLabel"),
                Margin = new Thickness(0, 8, 0, 0)
            };
            formLayout.Children.Add(label);
        }

        AddControlLabel("Nombre");
        Grid.SetRow(EntryName, 1);
        EntryName.Margin = new Thickness(0, 10, 0, 0);
        EntryName.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosPersonales.Nombre");
        EntryName.Placeholder = "Ingresa tu nombre";
        EntryName.Keyboard = Keyboard.Text;
        EntryName.Style = FindStaticResource<Style>("FormControl");
        formLayout.Children.Add(EntryName);

        AddControlLabel("Apellido Paterno");
        Grid.SetRow(EntryFirstLastName, 1);
        EntryFirstLastName.Margin = new Thickness(0, 10, 0, 0);
        EntryFirstLastName.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosPersonales.ApellidoPaterno");
        EntryFirstLastName.Placeholder = "Ingresa tu apellido paterno";
        EntryFirstLastName.Keyboard = Keyboard.Text;
        EntryFirstLastName.Style = FindStaticResource<Style>("FormControl");
        formLayout.Children.Add(EntryFirstLastName);

        AddControlLabel("Apellido Materno");
        Grid.SetRow(EntrySecondLastName, 1);
        EntrySecondLastName.Margin = new Thickness(0, 10, 0, 0);
        EntrySecondLastName.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosPersonales.ApellidoMaterno");
        EntrySecondLastName.Placeholder = "Ingresa tu apellido materno";
        EntrySecondLastName.Keyboard = Keyboard.Text;
        EntrySecondLastName.Style = FindStaticResource<Style>("FormControl");
        formLayout.Children.Add(EntrySecondLastName);

        AddControlLabel("Teléfono");
        var phoneEntry = new EntryWithPicker();
        phoneEntry.SetBinding(EntryWithPicker.ItemSourceProperty, "CodigosPaises");
        phoneEntry.PickerHeightRequest = 300;
        phoneEntry.SetBinding(EntryWithPicker.SelectedItemProperty, "PaisSeleccionado");
        phoneEntry.Placeholder = "Ingresa tu teléfono";
        phoneEntry.TitleText = "Seleccione una opción.";
        phoneEntry.SetBinding(EntryWithPicker.TextProperty, "OnBoarding.DatosPersonales.Telefono");
        phoneEntry.CancelText = "Cancelar";
        phoneEntry.OkText = "Aceptar";
        phoneEntry.Margin = new Thickness(0, 8, 0, 0);
        phoneEntry.HasClearButton = true;
        phoneEntry.Style = FindStaticResource<Style>("PhoneEntry");

        phoneEntry.ItemTemplate = CreateCodigoItemTemplate();

        var selectedCountryLayout = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.Center,
            Spacing = 5
        };
        var countryIcon = new Image
        {
            HeightRequest = 20
        };
        countryIcon.SetBinding(Image.SourceProperty, "Icon");
        selectedCountryLayout.Children.Add(countryIcon);
        var countryCode = new Label
        {
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalOptions = LayoutOptions.Fill,
            VerticalTextAlignment = TextAlignment.Center,
            FontFamily = "ManropeRegular",
            FontSize = 18
        };
        countryCode.SetBinding(Label.TextProperty, "Codigo");
        selectedCountryLayout.Children.Add(countryCode);
        phoneEntry.SetValue(EntryWithPicker.SelectedItemTemplateProperty, selectedCountryLayout);
        formLayout.Children.Add(phoneEntry);

        AddControlLabel("Contraseña");
        var passwordEntry = new OutlinedEntry();
        Grid.SetRow(passwordEntry, 1);
        passwordEntry.Margin = new Thickness(0, 10, 0, 0);
        passwordEntry.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosPersonales.Contrasenia");
        passwordEntry.Placeholder = "Ingresa tu contraseña";
        passwordEntry.Style = FindStaticResource<Style>("FormControl");
        passwordEntry.IsPassword = true;
        passwordEntry.ShowPasswordButtonVisible = true;
        formLayout.Children.Add(passwordEntry);

        AddControlLabel("Confirmar Contraseña");
        var confirmPasswordEntry = new OutlinedEntry();
        Grid.SetRow(confirmPasswordEntry, 1);
        confirmPasswordEntry.Margin = new Thickness(0, 10, 0, 0);
        confirmPasswordEntry.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosPersonales.ConfirmarContrasenia");
        confirmPasswordEntry.Placeholder = "Confirma tu contraseña";
        confirmPasswordEntry.Style = FindStaticResource<Style>("FormControl");
        confirmPasswordEntry.IsPassword = true;
        confirmPasswordEntry.ShowPasswordButtonVisible = true;
        formLayout.Children.Add(confirmPasswordEntry);

        AddControlLabel("Correo Electrónico");
        Grid.SetRow(EntryEmail, 1);
        EntryEmail.Margin = new Thickness(0, 10, 0, 0);
        EntryEmail.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosPersonales.CorreoElectronico");
        EntryEmail.Placeholder = "Ingresa tu correo electrónico";
        EntryEmail.Keyboard = Keyboard.Email;
        EntryEmail.Style = FindStaticResource<Style>("FormControl");
        formLayout.Children.Add(EntryEmail);

        AddControlLabel("Fecha de Nacimiento");
        var birthDatePicker = new OutlinedDatePicker();
        birthDatePicker.Style = FindStaticResource<Style>("DatePickerControl");
        birthDatePicker.SetBinding(OutlinedDatePicker.DateProperty, "OnBoarding.DatosPersonales.FechaNacimiento");
        birthDatePicker.Margin = new Thickness(0, 10, 0, 0);
        formLayout.Children.Add(birthDatePicker);

        AddControlLabel("Calle");
        Grid.SetRow(EntryStreet, 1);
        EntryStreet.Margin = new Thickness(0, 10, 0, 0);
        EntryStreet.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosDomicilio.Calle");
        EntryStreet.Placeholder = "Ingresa tu calle";
        EntryStreet.Keyboard = Keyboard.Text;
        EntryStreet.Style = FindStaticResource<Style>("FormControl");
        formLayout.Children.Add(EntryStreet);

        AddControlLabel("Número Exterior");
        Grid.SetRow(EntryNumberExt, 1);
        EntryNumberExt.Margin = new Thickness(0, 10, 0, 0);
        EntryNumberExt.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosDomicilio.NumExterior");
        EntryNumberExt.Placeholder = "Ingresa tu número exterior";
        EntryNumberExt.Keyboard = Keyboard.Numeric;
        EntryNumberExt.Style = FindStaticResource<Style>("FormControl");
        formLayout.Children.Add(EntryNumberExt);

        AddControlLabel("Municipio");
        Grid.SetRow(EntryTown, 1);
        EntryTown.Margin = new Thickness(0, 10, 0, 0);
        EntryTown.SetBinding(OutlinedEntry.TextProperty, "OnBoarding.DatosDomicilio.Municipio");
        EntryTown.Placeholder = "Ingresa tu municipio";
        EntryTown.Keyboard = Keyboard.Text;
        EntryTown.Style = FindStaticResource<Style>("FormControl");
        formLayout.Children.Add(EntryTown);

        AddControlLabel("Fecha de vencimiento");
        Grid.SetRow(Entrydate, 1);
        Entrydate.Margin = new Thickness(0, 10, 0, 0);
        Entrydate.Keyboard = Keyboard.Numeric;
        Entrydate.TextMargin = new Thickness(0, 5, 0, 0);
        Entrydate.TextHorizaontalTextAligment = TextAlignment.Center;
        Entrydate.Style = FindStaticResource<Style>("FormControlMask");
        Entrydate.SetBinding(OutlinedEntryMask.TextProperty, "FechaVencimiento");
        Entrydate.Placeholder = "MM/AAAA";
        formLayout.Children.Add(Entrydate);

        AddControlLabel("Género");
        var genderLayout = new HorizontalStackLayout
        {
            HorizontalOptions = LayoutOptions.StartAndExpand
        };
        Grid.SetRow(genderLayout, 10);
        RadioButtonGroup.SetGroupName(genderLayout, "Genero");
        genderLayout.SetBinding(RadioButtonGroup.SelectedValueProperty, "OnBoarding.DatosPersonales.Genero", BindingMode.TwoWay);
        genderLayout.Children.Add(new RadioButton { Content = "Masculino", Value = "M" });
        genderLayout.Children.Add(new RadioButton { Content = "Femenino", Value = "F" });
        genderLayout.Children.Add(new RadioButton { Content = "No Binario", Value = "NB" });
        formLayout.Children.Add(genderLayout);

        var nextButton = new Button
        {
            Text = "Siguiente",
            Style = FindStaticResource<Style>("Btn-Primary"),
            Margin = new Thickness(0, 20, 0, 30),
            VerticalOptions = LayoutOptions.EndAndExpand
        };
        Grid.SetRow(nextButton, 1);
        nextButton.SetBinding(Button.CommandProperty, "OpenTerminosCommand");
        formLayout.Children.Add(nextButton);

        formScrollView.Content = formLayout;
        contentGrid.Children.Add(formScrollView);
        rootGrid.Children.Add(contentGrid);

        TerminosPopup.MinimezedHeight = 450;
        TerminosPopup.CanMaximize = false;
        TerminosPopup.TitleText = "";
        TerminosPopup.SetBinding(DrawerView.IsOpenProperty, "IsTerminosPopupOpen", BindingMode.TwoWay);
        Grid.SetRow(TerminosPopup, 2);

        var terminosLayout = new StackLayout();
        var terminosTitle = new Label
        {
            Text = "Términos y Condiciones",
            Style = FindStaticResource<Style>("TitlePage"),
            Margin = new Thickness(0, 8, 0, 0),
            HorizontalTextAlignment = TextAlignment.Center
        };
        terminosLayout.Children.Add(terminosTitle);

        var terminosScrollView = new ScrollView
        {
            HeightRequest = 300
        };
        var terminosTextLayout = new StackLayout();
        var terminosText = new Label();
        terminosText.SetBinding(Label.TextProperty, "Terminos");
        terminosTextLayout.Children.Add(terminosText);
        terminosScrollView.Content = terminosTextLayout;
        terminosLayout.Children.Add(terminosScrollView);

        var acceptLayout = new HorizontalStackLayout
        {
            VerticalOptions = LayoutOptions.EndAndExpand
        };
        Grid.SetRow(acceptLayout, 1);
        var acceptCheckBox = new CheckBox();
        acceptCheckBox.SetBinding(CheckBox.IsCheckedProperty, "OnBoarding.AceptoTerminosCondiciones");
        acceptCheckBox.Color = FindStaticResource<Color>("Primary");
        acceptLayout.Children.Add(acceptCheckBox);
        var acceptLabel = new Label
        {
            Text = "Aceptar los términos y condiciones",
            Style = FindStaticResource<Style>("BaseLabel"),
            Margin = new Thickness(0, 8, 0, 0)
        };
        acceptLayout.Children.Add(acceptLabel);
        terminosLayout.Children.Add(acceptLayout);

        var acceptButton = new Button
        {
            Text = "Aceptar",
            Style = FindStaticResource<Style>("Btn-Primary"),
            Margin = new Thickness(0, 20, 0, 30),
            VerticalOptions = LayoutOptions.End
        };
        Grid.SetRow(acceptButton, 1);
        acceptButton.SetBinding(Button.CommandProperty, "AcceptTerminosCommand");
        terminosLayout.Children.Add(acceptButton);

        TerminosPopup.DrawerContent = terminosLayout;
        rootGrid.Children.Add(TerminosPopup);

        var smsPopup = new DrawerView
        {
            MinimezedHeight = 450,
            CanMaximize = false
        };
        smsPopup.SetBinding(DrawerView.IsOpenProperty, "IsSmsVerifyPopupOpen", BindingMode.TwoWay);
        Grid.SetRow(smsPopup, 2);

        var smsScrollView = new ScrollView();
        var smsLayout = new StackLayout();

        var smsTitle = new Label
        {
            Text = "Validación con SMS",
            Style = FindStaticResource<Style>("Title1"),
            Margin = new Thickness(30, 12, 0, 0)
        };
        smsLayout.Children.Add(smsTitle);

        var smsSubtitle = new Label
        {
            Text = "Ingrese el código que le enviamos por SMS",
            Style = FindStaticResource<Style>("Subtitle1"),
            Margin = new Thickness(30, 12, 0, 0)
        };
        smsLayout.Children.Add(smsSubtitle);

        var pinView = new PinView();
        pinView.SetValue(PinView.BackgroundColorProperty, Colors.Transparent);
        pinView.CharNumber = 4;
        pinView.SetBinding(PinView.TextProperty, "CodigoValidacion");
        pinView.Margin = new Thickness(0, 20, 0, 0);
        smsLayout.Children.Add(pinView);

        var continueButton = new Button
        {
            Text = "Continuar",
            Margin = new Thickness(30, 28, 30, 5),
            Style = FindStaticResource<Style>("Btn-Primary")
        };
        continueButton.SetBinding(Button.CommandProperty, "ValidateSmsCommand");
        smsLayout.Children.Add(continueButton);

        var resendLabel = new Label
        {
            Text = "Enviar de nuevo del código",
            Style = FindStaticResource<Style>("LinkLabel"),
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 13, 0, 0)
        };
        smsLayout.Children.Add(resendLabel);

        var helpBadge = new Border
        {
            BackgroundColor = new Color(0f, 0.65882355f, 0.5176471f, 1f),
            HorizontalOptions = LayoutOptions.Center,
            Padding = new Thickness(8),
            Margin = new Thickness(0, 20, 0, 0),
            StrokeShape = new RoundRectangle
            {
                CornerRadius = new CornerRadius(30, 30, 30, 30)
            }
        };
        var helpIcon = new Label
        {
            FontFamily = "CustomIcon",
            Text = "\uE919",
            FontSize = 29,
            Padding = new Thickness(5),
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };
        helpIcon.SetDynamicResource(Label.TextColorProperty, "White");
        helpBadge.Content = helpIcon;
        smsLayout.Children.Add(helpBadge);

        var helpLabel = new Label
        {
            Text = "Si necesitas ayuda, nuestro asistente NovaPago WhatsApp te apoyará",
            Style = FindStaticResource<Style>("InfoLabel"),
            HorizontalOptions = LayoutOptions.Fill,
            HorizontalTextAlignment = TextAlignment.Center,
            Margin = new Thickness(50, 10, 50, 0)
        };
        smsLayout.Children.Add(helpLabel);

        smsScrollView.Content = smsLayout;
        smsPopup.DrawerContent = smsScrollView;
        rootGrid.Children.Add(smsPopup);

        var loading = new Loading();
        loading.SetBinding(VisualElement.IsVisibleProperty, "IsBusy", BindingMode.TwoWay);
        rootGrid.Children.Add(loading);

        Content = rootGrid;
    }

    private static void RegisterElementName(INameScope nameScope, string name, Element element)
    {
        nameScope.RegisterName(name, element);
        // An existing StyleId is kept; only an unset one takes the registered name.
        if (element.StyleId == null)
            element.StyleId = name;
    }

    private T FindStaticResource<T>(string key)
    {
        // Page resources are checked before application resources; a missing key throws, and a
        // value of another type fails the cast.
        if (Resources.TryGetValue(key, out var value))
            return (T)value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return (T)value;
        throw new KeyNotFoundException($"StaticResource not found for key {key}");
    }
}
