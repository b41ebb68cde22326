/*
 * A bindable card control that shows a card's colors, number, owner, balance, provider logo and
 * two images, with every property declared TwoWay so a bound source also receives values written
 * from the control. The constructor resolves a settings service and a request provider through
 * ServiceProvider, then subscribes to the control's own PropertyChanged event. The handler checks
 * the changed property's name and updates named child elements: it picks the provider logo,
 * re-renders the number, reloads the background or logo image, or fixes the root height. Images
 * marked as needing authentication are fetched as streams using the settings token, and the others
 * load straight from their URI.
 */
using System.ComponentModel;
using Obverio.App.Banca.Models.Entities.Types;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Helpers;

namespace Obverio.App.Banca.Views.Views.Controls;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CardView : Grid
{
    /// <summary>
    /// Only its Token is read, when an image that needs authentication is loaded.
    /// </summary>
    private readonly ISettingsService _settingsService;
    /// <summary>
    /// Used only to download images that need authentication as streams.
    /// </summary>
    private readonly IRequestProvider _requestProvider;

    public static BindableProperty ColorFondoProperty =
        BindableProperty.Create(nameof(ColorFondo),
            typeof(Color),
            typeof(CardView),
            Color.FromArgb("#000000"),
            BindingMode.TwoWay);

    public static BindableProperty ColorTextoProperty =
        BindableProperty.Create(nameof(ColorTexto),
            typeof(Color),
            typeof(CardView),
            Color.FromArgb("#FFFFFF"),
            BindingMode.TwoWay);
    
    public static BindableProperty ColorFondoPlacaProperty =
        BindableProperty.Create(nameof(ColorFondoPlaca),
            typeof(Color),
            typeof(CardView),
            Color.FromArgb("#FFFFFF"),
            BindingMode.TwoWay);

    public static BindableProperty ColorTextoPlacaProperty =
        BindableProperty.Create(nameof(ColorTextoPlaca),
            typeof(Color),
            typeof(CardView),
            Color.FromArgb("#000000"),
            BindingMode.TwoWay);

    public static BindableProperty NumeroTarjetaProperty =
        BindableProperty.Create(nameof(NumeroTarjeta),
            typeof(string),
            typeof(CardView),
            "",
            BindingMode.TwoWay);

    public static BindableProperty NombrePropietarioProperty =
        BindableProperty.Create(nameof(NombrePropietario),
            typeof(string),
            typeof(CardView),
            "",
            BindingMode.TwoWay);

    public static BindableProperty SaldoProperty =
        BindableProperty.Create(nameof(Saldo),
            typeof(decimal),
            typeof(CardView),
            0.00m,
            BindingMode.TwoWay);

    public static BindableProperty TextoPlacaProperty =
        BindableProperty.Create(nameof(TextoPlaca),
            typeof(string),
            typeof(CardView),
            "",
            BindingMode.TwoWay);

    /// <summary>
    /// Defaults to Visa, but the handler sets the provider logo only when a change notification for
    /// Proveedor arrives.
    /// </summary>
    public static BindableProperty ProveedorProperty =
        BindableProperty.Create(nameof(Proveedor),
            typeof(ProveedorTarjeta),
            typeof(CardView),
            ProveedorTarjeta.Visa,
            BindingMode.TwoWay);

    public static BindableProperty ImagenFondoProperty =
        BindableProperty.Create(nameof(ImagenFondo),
            typeof(string),
            typeof(CardView),
            "",
            BindingMode.TwoWay);
    
    /// <summary>
    /// When true, ImagenFondo is downloaded through the request provider with the token instead of
    /// being loaded directly as a URI.
    /// </summary>
    public static BindableProperty ImagenFondoNeedAuthenticationProperty =
        BindableProperty.Create(nameof(ImagenFondoNeedAuthentication),
            typeof(bool),
            typeof(CardView),
            false,
            BindingMode.TwoWay);

    public static BindableProperty ImagenLogoProperty =
        BindableProperty.Create(nameof(ImagenLogo),
            typeof(string),
            typeof(CardView),
            "",
            BindingMode.TwoWay);
       
    public static BindableProperty ImagenLogoNeedAuthenticationProperty =
        BindableProperty.Create(nameof(ImagenLogoNeedAuthentication),
            typeof(bool),
            typeof(CardView),
            false,
            BindingMode.TwoWay);
    
    public static BindableProperty IsVisibleSaldoProperty =
        BindableProperty.Create(nameof(IsVisibleSaldo),
            typeof(bool),
            typeof(CardView),
            false,
            BindingMode.TwoWay);
    
    /// <summary>
    /// Any change to this flag, to true or to false, sets the root height to 200 in the handler.
    /// </summary>
    public static BindableProperty IsWalletProperty =
        BindableProperty.Create(nameof(IsWallet),
            typeof(bool),
            typeof(CardView),
            false,
            BindingMode.TwoWay);
    
    /// <summary>
    /// Read together with NumeroTarjeta: when true, the displayed number is reduced to its last
    /// four characters.
    /// </summary>
    public static BindableProperty CensurarNumeroTarjetaProperty =
        BindableProperty.Create(nameof(CensurarNumeroTarjeta),
            typeof(bool),
            typeof(CardView),
            false,
            BindingMode.TwoWay);
    
    public static BindableProperty HasArrowIconProperty =
        BindableProperty.Create(nameof(HasArrowIcon),
            typeof(bool),
            typeof(CardView),
            true,
            BindingMode.TwoWay);

    public Color ColorFondo
    {
        get => (Color) GetValue(ColorFondoProperty);
        set => SetValue(ColorFondoProperty, value);
    }

    public Color ColorTexto
    {
        get => (Color) GetValue(ColorTextoProperty);
        set => SetValue(ColorTextoProperty, value);
    }

    public Color ColorFondoPlaca
    {
        get => (Color) GetValue(ColorFondoPlacaProperty);
        set => SetValue(ColorFondoPlacaProperty, value);
    }

    public Color ColorTextoPlaca
    {
        get => (Color) GetValue(ColorTextoPlacaProperty);
        set => SetValue(ColorTextoPlacaProperty, value);
    }

    public string NumeroTarjeta
    {
        get => (string) GetValue(NumeroTarjetaProperty);
        set => SetValue(NumeroTarjetaProperty, value);
    }

    public string NombrePropietario
    {
        get => (string) GetValue(NombrePropietarioProperty);
        set => SetValue(NombrePropietarioProperty, value);
    }

    public decimal Saldo
    {
        get => (decimal) GetValue(SaldoProperty);
        set => SetValue(SaldoProperty, value);
    }

    public string TextoPlaca
    {
        get => (string) GetValue(TextoPlacaProperty);
        set => SetValue(TextoPlacaProperty, value);
    }

    public ProveedorTarjeta Proveedor
    {
        get => (ProveedorTarjeta) GetValue(ProveedorProperty);
        set => SetValue(ProveedorProperty, value);
    }

    public string ImagenFondo
    {
        get => (string) GetValue(ImagenFondoProperty);
        set => SetValue(ImagenFondoProperty, value);
    }
    
    public bool ImagenFondoNeedAuthentication
    {
        get => (bool) GetValue(ImagenFondoNeedAuthenticationProperty);
        set => SetValue(ImagenFondoNeedAuthenticationProperty, value);
    }

    public string ImagenLogo
    {
        get => (string) GetValue(ImagenLogoProperty);
        set => SetValue(ImagenLogoProperty, value);
    }
    
    public bool ImagenLogoNeedAuthentication
    {
        get => (bool) GetValue(ImagenLogoNeedAuthenticationProperty);
        set => SetValue(ImagenLogoNeedAuthenticationProperty, value);
    }

    public bool IsVisibleSaldo
    {
        get => (bool) GetValue(IsVisibleSaldoProperty);
        set => SetValue(IsVisibleSaldoProperty, value);
    }
    
    public bool IsWallet
    {
        get => (bool) GetValue(IsWalletProperty);
        set => SetValue(IsWalletProperty, value);
    }
    
    public bool CensurarNumeroTarjeta
    {
        get => (bool) GetValue(CensurarNumeroTarjetaProperty);
        set => SetValue(CensurarNumeroTarjetaProperty, value);
    }
    
    public bool HasArrowIcon
    {
        get => (bool) GetValue(HasArrowIconProperty);
        set => SetValue(HasArrowIconProperty, value);
    }

    /// <summary>
    /// The services are resolved before InitializeComponent. The handler is attached afterwards
    /// because it writes to named elements such as TarjetaNumero, ImageLogoProveedor, FondoImagen,
    /// LogoImagen and Root, which InitializeComponent creates.
    /// </summary>
    public CardView()
    {
        _settingsService = ServiceProvider.GetService<ISettingsService>();
        _requestProvider = ServiceProvider.GetService<IRequestProvider>();
        InitializeComponent();
        
        base.PropertyChanged += OnPropertyChanged;
    }

    /// <summary>
    /// Each branch tests the changed property's name with nameof, so renaming a property keeps its
    /// branch working, and only the branch for that property runs.
    /// </summary>
    private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Proveedor))
        {
            switch (Proveedor)
            {
                case ProveedorTarjeta.Visa:
                    // The string is implicitly converted to an image source and resolves to an app
                    // image with that file name.
                    ImageLogoProveedor.Source = "visa";
                    break;

                case ProveedorTarjeta.MasterCard:
                    ImageLogoProveedor.Source = "mastercard";
                    break;
                // Any provider other than Visa or MasterCard clears the logo by setting an empty
                // source.
                default:
                    ImageLogoProveedor.Source = "";
                    break;
            }
        }

        // A new card number, or toggling the mask, re-renders the number with the same rules. This
        // way the order in which a binding sets the two properties does not matter.
        if (e.PropertyName is nameof(NumeroTarjeta) or nameof(CensurarNumeroTarjeta))
        {
            // When masking is on, the spaces are removed first. Any number longer than four
            // characters is masked to its last four: "1234567812345678" becomes
            // "**** **** **** 5678". Shorter values are shown with no mask and no spacing.
            if (!string.IsNullOrEmpty(NumeroTarjeta) && CensurarNumeroTarjeta)
            {
                var numero = NumeroTarjeta.Replace(" ", "").Trim();
                if (numero.Length > 4)
                {
                    numero = $"**** **** **** {numero.Substring(numero.Length - 4)}";
                }

                // A value of four characters or fewer is shown with its spaces removed but no
                // mask; for example "12 3" is displayed as "123".
                TarjetaNumero.Text = numero;
            }
            else if (NumeroTarjeta != null)
            {
                // This branch runs when masking is off, or when masking is on but the number is
                // empty. A null number matches neither branch, so the previous text stays.
                var numero = NumeroTarjeta;

                // A space is inserted at index 4, 9, 14 and so on. Each insert lengthens the
                // string by one, so a step of five places a space after every group of four. For
                // example, "123456781234567" becomes "1234 5678 1234 567".
                for (int i = 4; i <= numero.Length; i += 5)
                    numero = numero.Insert(i, " ");

                TarjetaNumero.Text = numero;
            }
        }

        if (e.PropertyName is nameof(ImagenFondo) or nameof(ImagenFondoNeedAuthentication))
        {
            // Both the URL and its authentication flag lead to a reload, so the result does not
            // depend on which of the two a binding sets first.
            SetImageFondo();
        }

        if (e.PropertyName is nameof(ImagenLogo) or nameof(ImagenLogoNeedAuthentication))
        {
            SetImageLogo();
        }

        // The height is fixed at 200 whatever the new value of IsWallet is.
        if (e.PropertyName == nameof(IsWallet))
            Root.HeightRequest = 200;
    }

    /// <summary>
    /// Chooses how the background is loaded from the flag. If ImagenFondo is empty on either path,
    /// nothing is assigned and the previous image stays.
    /// </summary>
    private void SetImageFondo()
    {
        if (ImagenFondoNeedAuthentication)
        {
            if (!string.IsNullOrEmpty(ImagenFondo))
            {
                try
                {
                    // The stream delegate runs when the image source is loaded, not here. It then
                    // waits synchronously on the download and reads the token at that time, so a
                    // token refreshed after this call is still used.
                    FondoImagen.Source =
                        ImageSource.FromStream(() =>
                            _requestProvider.GetImageAsStreamAsync(ImagenFondo, _settingsService.Token)
                                .GetAwaiter()
                                .GetResult());
                }
                catch (Exception ex)
                {
                }
            }
        }
        else if (!string.IsNullOrEmpty(ImagenFondo))
        {
            // new Uri with a relative or malformed string throws a UriFormatException, and that
            // throw is not inside any try.
            FondoImagen.Source = ImageSource.FromUri(new(ImagenFondo));
        }
    }
    
    /// <summary>
    /// Works the same way as SetImageFondo, but reads ImagenLogo and its flag and writes to
    /// LogoImagen instead of the background.
    /// </summary>
    private void SetImageLogo()
    {
        if (ImagenLogoNeedAuthentication)
        {
            if (!string.IsNullOrEmpty(ImagenLogo))
            {
                try
                {
                    // As with the background, the download and the token read are deferred until
                    // the image source asks for the stream.
                    LogoImagen.Source =
                        ImageSource.FromStream(() =>
                            _requestProvider.GetImageAsStreamAsync(ImagenLogo, _settingsService.Token)
                                .GetAwaiter()
                                .GetResult());
                }
                catch (Exception ex)
                {
                }
            }
        }
        else if (!string.IsNullOrEmpty(ImagenLogo))
        {
            LogoImagen.Source = ImageSource.FromUri(new(ImagenLogo));
        }
    }

    /// <summary>
    /// On iOS, every size allocation pins the root height to 200, the same value an IsWallet change
    /// sets. On other platforms this override changes nothing.
    /// </summary>
    protected override void OnSizeAllocated(double width, double height)
    {
        if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
            Root.HeightRequest = 200;
    }
}
