using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using Obverio.App.Banca.Helpers;
using Obverio.App.Banca.Models.Entities.Autenticacion;
using Obverio.App.Banca.Models.Entities.Prestamo;
using Obverio.App.Banca.Models.Entities.Ticket;
using Obverio.App.Banca.Services.Consumo_API;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Popups;
using Obverio.App.Banca.Views.Popups.Prestamo;
using Obverio.App.Banca.Views.Templates;
using Obverio.App.Banca.Views.Views.Controls;
using Microsoft.Maui.Controls.Shapes;
using Mopups.Services;
using System.Collections.ObjectModel;

namespace Obverio.App.Banca.Views.Views.Prestamo
{
    public partial class PrestamosPage : ContentPage
    {
        Mopups.Services.MopupService popupService = Mopups.Services.MopupService.Instance;

        /// <summary>
        /// Collection de datos.
        /// </summary>
        private ObservableCollection<Prestamos> _collection;

        /// <summary>
        /// Código del éxito en una petición a la API.
        /// </summary>
        private const string IDOK = "000000";

        /// <summary>
        /// Parámetros utilizados en el servicio.
        /// </summary>
        private Parametros _parametros;

        /// <summary>
        /// Parámetro utilizado por el menú superior.
        /// </summary>
        private readonly Params _param = new()
        {
            Page = PageProyect.Prestamos,
            TextTitle = "Mis préstamos",
            SegundaPagina = false,
        };

        /// <summary>
        /// Respuesta del API.
        /// </summary>
        private Respuestas _respuesta;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PrestamosPage()
        {
            InitializeComponent();

            // The top menu takes its close action from these parameters, so it is assigned here
            // before the page is shown.
            _param.ParamEvent = EventCloseWindow;

            // The system back button and bar are hidden, leaving the custom top menu as the only
            // way to leave this page.
            NavigationPage.SetHasBackButton(this, false);
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Plantilla de elemento con el alias y la CLABE de la cuenta.
        /// </summary>
        /// <returns>Plantilla de la celda.</returns>
        private DataTemplate CrearPlantillaCuentaClabe()
        {
            // The factory runs once per cell, so every row gets its own controls and its own tap
            // recognizer instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var icono = new Border
                {
                    StrokeThickness = 0,
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) },
                    Content = new Label
                    {
                        FontFamily = "CustomIcon",
                        Text = "\uE920",
                        FontSize = 35,
                        Margin = new Thickness(5),
                    },
                };
                // Colours are looked up by resource key, so they follow runtime changes to those
                // resources.
                icono.SetDynamicResource(VisualElement.BackgroundColorProperty, "White");
                icono.SetDynamicResource(Border.StrokeProperty, "Primary");
                Grid.SetColumn(icono, 0);
                // The icon spans both rows so alias and CLABE stack beside it in column 1.
                Grid.SetRowSpan(icono, 2);

                var alias = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(15, 0, 0, 0),
                    FontFamily = "ManropeMedum",
                };
                // Binding paths are plain strings read from each item's BindingContext, so
                // renaming Alias or Clabe on the model is not caught at compile time and the label
                // simply shows nothing.
                alias.SetBinding(Label.TextProperty, "Alias");
                alias.SetDynamicResource(Label.TextColorProperty, "Gray900");
                Grid.SetColumn(alias, 1);
                Grid.SetRow(alias, 0);

                var clabe = new Label
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    VerticalTextAlignment = TextAlignment.Center,
                    Margin = new Thickness(15, 0, 0, 0),
                    FontFamily = "ManropeMedum",
                };
                clabe.SetBinding(Label.TextProperty, "Clabe");
                clabe.SetDynamicResource(Label.TextColorProperty, "Gray900");
                Grid.SetColumn(clabe, 1);
                Grid.SetRow(clabe, 1);

                // Column 0 sizes to the icon and column 1 takes the remaining width; row 0 fits
                // the alias and row 1 takes whatever height is left.
                var contenido = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Star },
                    },
                };
                // The tap is attached to the whole inner grid, so a touch anywhere on the row
                // reaches the handler with that grid as sender.
                var tap = new TapGestureRecognizer();
                tap.Tapped += TapGestureRecognizer_SelectedClabe;
                contenido.GestureRecognizers.Add(tap);
                contenido.Children.Add(icono);
                contenido.Children.Add(alias);
                contenido.Children.Add(clabe);

                var tarjeta = new Border
                {
                    Padding = new Thickness(10),
                    Margin = new Thickness(0, 20, 0, 0),
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(13) },
                    Content = contenido,
                };
                Grid.SetRow(tarjeta, 4);
                tarjeta.SetDynamicResource(VisualElement.BackgroundColorProperty, "Gray50");
                tarjeta.SetDynamicResource(Border.StrokeProperty, "Gray50");

                // List templates expect a Cell, so the card is wrapped in a ViewCell.
                return new ViewCell { View = tarjeta };
            });
        }

        /// <summary>
        /// Metodo presionar SfListView ClabeCuenta.
        /// </summary>
        public void TapGestureRecognizer_SelectedClabe(object sender, TappedEventArgs e)
        {
            DatosComprobante comp = new()
            {
                Concepto = "solicitud de préstamo",
                DatosAdeudo = new()
                {
                    Cuenta = "012345678901",
                    Nombre = "Juan Pérez López",
                    RFC = "XAXX010101000",
                    Referencia = "ASA46",
                    Sucursal = "Celaya",
                    Monto = 1500.00f,
                },
                DatosPago = new()
                {
                    Cuenta = "012345678901",
                    Nombre = "Juan Pérez López",
                    RFC = "XAXX010101000",
                    Referencia = "ASA46",
                    Sucursal = "Celaya",
                    Monto = 1500.00f,
                },
            };

            PopupComprobanteTransMisCuentasV2 pop = new("Comprobante", comp);

            // Back closes this popup through its own CloseWindow rather than popping the shared
            // stack.
            pop.BackButtonPressed += (object sender, EventArgs e) =>
            {
                pop.CloseWindow();
            };

            MopupService.Instance.PushAsync(pop);
        }

        /// <summary>
        /// Metodo presionar SfListView ClabeCuenta.
        /// </summary>
        public void TapGestureRecognizer_SelectedClabe2(object sender, TappedEventArgs e)
        {
            var pop = new Popups.Prestamo.PopupPrestamoBancaDigital();
            pop.BackButtonPressed += (sender, e) =>
            {
                // This pops whatever popup is on top of the Mopups stack, which is this one only
                // while nothing has been pushed above it.
                MopupService.Instance.PopAsync();
            };

            MopupService.Instance.PushAsync(pop);
        }
    }
}
