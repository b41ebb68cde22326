/*
 * Code-behind for a compact card control built on Grid. Bindable properties carry the colours,
 * card number, owner, balance, plate text, provider and image addresses. A single PropertyChanged
 * handler turns changes to some of them into updates on the named elements TarjetaNumero,
 * FondoImagen and LogoImagen. The card number is shown masked or grouped depending on
 * CensurarNumeroTarjeta, and it is rebuilt when either value changes. Background and logo images
 * load from a plain URI or, when flagged, through the request provider with the stored token.
 */
using Obverio.App.Banca.Models.Entities.Types;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Helpers;

namespace Obverio.App.Banca.Views.Views.Controls
{
    public partial class CardViewSmall : Grid
    {
        /// <summary>
        /// Defaults give a black background with white text and a white plate with black text.
        /// Every property here is OneWay, so the control reads from its binding source and never
        /// writes back to it.
        /// </summary>
        public static BindableProperty ColorFondoProperty =
            BindableProperty.Create(nameof(ColorFondo), typeof(Color), typeof(CardViewSmall), Color.FromArgb("#000000"),
            BindingMode.OneWay);

        public static BindableProperty ColorTextoProperty =
            BindableProperty.Create(nameof(ColorTexto), typeof(Color), typeof(CardViewSmall), Color.FromArgb("#FFFFFF"),
            BindingMode.OneWay);

        public static BindableProperty ColorFondoPlacaProperty =
            BindableProperty.Create(nameof(ColorFondoPlaca), typeof(Color), typeof(CardViewSmall), Color.FromArgb("#FFFFFF"),
            BindingMode.OneWay);

        public static BindableProperty ColorTextoPlacaProperty =
            BindableProperty.Create(nameof(ColorTextoPlaca), typeof(Color), typeof(CardViewSmall), Color.FromArgb("#000000"),
            BindingMode.OneWay);

        public static BindableProperty NumeroTarjetaProperty =
            BindableProperty.Create(nameof(NumeroTarjeta), typeof(string), typeof(CardViewSmall), string.Empty,
            BindingMode.OneWay);

        public static BindableProperty NombrePropietarioProperty =
            BindableProperty.Create(nameof(NombrePropietario), typeof(string), typeof(CardViewSmall), string.Empty,
            BindingMode.OneWay);

        public static BindableProperty SaldoProperty =
            BindableProperty.Create(nameof(Saldo), typeof(decimal), typeof(CardViewSmall), decimal.Zero,
            BindingMode.OneWay);

        public static BindableProperty TextoPlacaProperty =
            BindableProperty.Create(nameof(TextoPlaca), typeof(string), typeof(CardViewSmall), string.Empty,
            BindingMode.OneWay);

        public static BindableProperty ProveedorProperty =
            BindableProperty.Create(nameof(Proveedor), typeof(ProveedorTarjeta), typeof(CardViewSmall), default(ProveedorTarjeta),
            BindingMode.OneWay);

        public static BindableProperty ImagenFondoProperty =
            BindableProperty.Create(nameof(ImagenFondo), typeof(string), typeof(CardViewSmall), string.Empty,
            BindingMode.OneWay);

        public static BindableProperty ImagenFondoNeedAuthenticationProperty =
            BindableProperty.Create(nameof(ImagenFondoNeedAuthentication), typeof(bool), typeof(CardViewSmall), false,
            BindingMode.OneWay);

        public static BindableProperty ImagenLogoProperty =
            BindableProperty.Create(nameof(ImagenLogo), typeof(string), typeof(CardViewSmall), string.Empty,
            BindingMode.OneWay);

        public static BindableProperty ImagenLogoNeedAuthenticationProperty =
            BindableProperty.Create(nameof(ImagenLogoNeedAuthentication), typeof(bool), typeof(CardViewSmall), false,
            BindingMode.OneWay);

        public static BindableProperty IsVisibleSaldoProperty =
            BindableProperty.Create(nameof(IsVisibleSaldo), typeof(bool), typeof(CardViewSmall), false,
            BindingMode.OneWay);

        public static BindableProperty CensurarNumeroTarjetaProperty =
            BindableProperty.Create(nameof(CensurarNumeroTarjeta), typeof(bool), typeof(CardViewSmall), false,
            BindingMode.OneWay);

        /// <summary>
        /// Of the boolean properties, only HasArrowIcon defaults to true.
        /// </summary>
        public static BindableProperty HasArrowIconProperty =
            BindableProperty.Create(nameof(HasArrowIcon), typeof(bool), typeof(CardViewSmall), true,
            BindingMode.OneWay);

        /// <summary>
        /// These are resolved once in the constructor and reused by every authenticated image load:
        /// the settings service supplies the token and the request provider returns the stream.
        /// </summary>
        private readonly ISettingsService _settingsService;
        private readonly IRequestProvider _requestProvider;

        public CardViewSmall()
        {
            // This runs before the handler is attached so the named elements that the handler
            // writes to already exist.
            InitializeComponent();

            _settingsService = ServiceProvider.GetService<ISettingsService>();
            _requestProvider = ServiceProvider.GetService<IRequestProvider>();
            // The control listens to its own PropertyChanged instead of using per-property
            // callbacks. A value that stays at its default never raises the event, so the named
            // elements keep what the markup gives them until a number or image is set.
            PropertyChanged += OnPropertyChanged;
            Console.WriteLine("aqui");
        }

        /// <summary>
        /// Routes each property change to its effect: the card number and mask flag rebuild the
        /// displayed number, and an image address or its authentication flag reloads that image.
        /// Other properties are not handled here.
        /// </summary>
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(NumeroTarjeta))
            {
                // Masking applies only when there is a number and the flag is on. Otherwise the
                // else branch shows the full number split into groups.
                if (!string.IsNullOrEmpty(NumeroTarjeta) && CensurarNumeroTarjeta)
                {
                    var num = NumeroTarjeta.Trim();
                    // Only a trimmed length of exactly 16 is masked, for example
                    // "1234567812345678" becomes "**** **** **** 5678". Any other length is shown
                    // trimmed but unmasked and ungrouped.
                    if (num.Length == 16) num = $"**** **** **** {num.Substring(12)}";

                    TarjetaNumero.Text = num;
                }
                else
                {
                    var num = NumeroTarjeta;

                    // Each insert makes the string one character longer, so a step of five puts a
                    // space after every four original characters. For example, "123456" becomes
                    // "1234 56". An empty string skips the loop.
                    for (var i = 4; i <= num.Length; i += 5)
                        num = num.Insert(i, " ");

                    TarjetaNumero.Text = num;
                }
            }

            // The same logic runs when the mask flag changes, so the text reflects both values
            // whichever one is set last.
            if (e.PropertyName == nameof(CensurarNumeroTarjeta))
            {
                if (!string.IsNullOrEmpty(NumeroTarjeta) && CensurarNumeroTarjeta)
                {
                    var num = NumeroTarjeta.Trim();
                    if (num.Length == 16) num = $"**** **** **** {num.Substring(12)}";

                    TarjetaNumero.Text = num;
                }
                else
                {
                    var num = NumeroTarjeta;

                    for (var i = 4; i <= num.Length; i += 5)
                        num = num.Insert(i, " ");

                    TarjetaNumero.Text = num;
                }
            }

            // Changing either the address or its flag reloads the image, so the load always uses
            // the current pair of values.
            if (e.PropertyName == nameof(ImagenFondo) || e.PropertyName == nameof(ImagenFondoNeedAuthentication)) SetImageFondo();

            if (e.PropertyName == nameof(ImagenLogo) || e.PropertyName == nameof(ImagenLogoNeedAuthentication)) SetImageLogo();
        }

        private void SetImageFondo()
        {
            // If the flag is set, the image is fetched through the request provider with the
            // token. If it is not, the address is used directly. An empty address leaves the
            // current source unchanged in both cases.
            if (ImagenFondoNeedAuthentication)
            {
                if (!string.IsNullOrEmpty(ImagenFondo))
                    try
                    {
                        // FromStream stores a factory that runs when the image is actually loaded.
                        // The token is read at that moment, and the factory blocks until the async
                        // request returns its stream.
                        FondoImagen.Source = ImageSource.FromStream(() =>
                            _requestProvider.GetImageAsStreamAsync(ImagenFondo, _settingsService.Token).ConfigureAwait(true).GetAwaiter()
                                .GetResult());
                    }
                    catch (Exception ex)
                    {
                    }
            }
            else if (!string.IsNullOrEmpty(ImagenFondo))
            {
                // new Uri needs an absolute address; a relative or malformed string throws
                // UriFormatException here.
                FondoImagen.Source = ImageSource.FromUri(new Uri(ImagenFondo));
            }
        }

        /// <summary>
        /// This mirrors SetImageFondo for the logo element, using the logo's own address and
        /// authentication flag.
        /// </summary>
        private void SetImageLogo()
        {
            if (ImagenLogoNeedAuthentication)
            {
                if (!string.IsNullOrEmpty(ImagenLogo))
                    try
                    {
                        LogoImagen.Source = ImageSource.FromStream(() =>
                            _requestProvider.GetImageAsStreamAsync(ImagenLogo, _settingsService.Token).ConfigureAwait(true).GetAwaiter()
                                .GetResult());
                    }
                    catch (Exception ex)
                    {
                    }
            }
            else if (!string.IsNullOrEmpty(ImagenLogo))
            {
                LogoImagen.Source = ImageSource.FromUri(new Uri(ImagenLogo));
            }
        }

        /// <summary>
        /// Each property below wraps its BindableProperty through GetValue and SetValue. Setting a
        /// value through the wrapper or through a binding raises PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public Color ColorFondo
        {
            get { return (Color)GetValue(ColorFondoProperty); }
            set { SetValue(ColorFondoProperty, value); }
        }

        public Color ColorTexto
        {
            get { return (Color)GetValue(ColorTextoProperty); }
            set { SetValue(ColorTextoProperty, value); }
        }

        public Color ColorFondoPlaca
        {
            get { return (Color)GetValue(ColorFondoPlacaProperty); }
            set { SetValue(ColorFondoPlacaProperty, value); }
        }

        public Color ColorTextoPlaca
        {
            get { return (Color)GetValue(ColorTextoPlacaProperty); }
            set { SetValue(ColorTextoPlacaProperty, value); }
        }

        /// <summary>
        /// A new value here raises PropertyChanged with this name, which makes OnPropertyChanged
        /// rebuild TarjetaNumero.Text.
        /// </summary>
        public string NumeroTarjeta
        {
            get { return (string)GetValue(NumeroTarjetaProperty); }
            set { SetValue(NumeroTarjetaProperty, value); }
        }

        public string NombrePropietario
        {
            get { return (string)GetValue(NombrePropietarioProperty); }
            set { SetValue(NombrePropietarioProperty, value); }
        }

        public decimal Saldo
        {
            get { return (decimal)GetValue(SaldoProperty); }
            set { SetValue(SaldoProperty, value); }
        }

        public string TextoPlaca
        {
            get { return (string)GetValue(TextoPlacaProperty); }
            set { SetValue(TextoPlacaProperty, value); }
        }

        public ProveedorTarjeta Proveedor
        {
            get { return (ProveedorTarjeta)GetValue(ProveedorProperty); }
            set { SetValue(ProveedorProperty, value); }
        }

        public string ImagenFondo
        {
            get { return (string)GetValue(ImagenFondoProperty); }
            set { SetValue(ImagenFondoProperty, value); }
        }

        public bool ImagenFondoNeedAuthentication
        {
            get { return (bool)GetValue(ImagenFondoNeedAuthenticationProperty); }
            set { SetValue(ImagenFondoNeedAuthenticationProperty, value); }
        }

        public string ImagenLogo
        {
            get { return (string)GetValue(ImagenLogoProperty); }
            set { SetValue(ImagenLogoProperty, value); }
        }

        public bool ImagenLogoNeedAuthentication
        {
            get { return (bool)GetValue(ImagenLogoNeedAuthenticationProperty); }
            set { SetValue(ImagenLogoNeedAuthenticationProperty, value); }
        }

        /// <summary>
        /// Nothing in this code-behind reads IsVisibleSaldo, Saldo or Proveedor; they have no
        /// effect here beyond storing the value.
        /// </summary>
        public bool IsVisibleSaldo
        {
            get { return (bool)GetValue(IsVisibleSaldoProperty); }
            set { SetValue(IsVisibleSaldoProperty, value); }
        }

        /// <summary>
        /// Toggling this value re-renders the number that is already set, moving it between the
        /// masked and grouped forms.
        /// </summary>
        public bool CensurarNumeroTarjeta
        {
            get { return (bool)GetValue(CensurarNumeroTarjetaProperty); }
            set { SetValue(CensurarNumeroTarjetaProperty, value); }
        }

        public bool HasArrowIcon
        {
            get { return (bool)GetValue(HasArrowIconProperty); }
            set { SetValue(HasArrowIconProperty, value); }
        }
    }
}
