/*
 * Sets up the app's Shell: it registers route names for the page types, binds its own XAML to
 * itself, and listens for a message that toggles whether the loans section is visible. Every
 * navigation is reported to App Center Analytics. Pop-to-root navigations that leave certain pages
 * are cancelled and replaced with a relative back navigation that carries a newLogin query flag.
 * Reaching a membership or loan route sets the settings flag that asks for a splash screen. The
 * navigation service is initialised once a platform handler is attached.
 */
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.Categorias;
using Obverio.App.Banca.Views.Enrolamiento;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.Categorias;
using Obverio.App.Banca.Views.Views.Controls;
using Obverio.App.Banca.Views.Views.Enrolamiento;
using Obverio.App.Banca.Views.Views.PagoServicios;
using Obverio.App.Banca.Views.Views.Prestamo;
using Obverio.App.Banca.Views.Views.Trabajo;
using Microsoft.AppCenter.Analytics;

namespace Obverio.App.Banca;

public partial class AppShell : Shell
{
	private readonly INavigationService _navigationService;
	private readonly ISettingsService _settingsService;

	private bool _prestamosIsVisible;
	/// <summary>
	/// Raises a change notification so that XAML bound to it updates when the message subscription
	/// in InitializeMessages changes the value.
	/// </summary>
	public bool PrestamosIsVisible
	{
		get => _prestamosIsVisible;
		set
		{
			_prestamosIsVisible = value;
			OnPropertyChanged(nameof(PrestamosIsVisible));
		}
	}

	public AppShell(INavigationService navigationService, ISettingsService settingsService)
	{
		_navigationService = navigationService;
		_settingsService = settingsService;
		// Routes are registered before the XAML is loaded. Because the method is static, each new
		// shell registers the same names again.
		InitializeRouting();
		InitializeComponent();
		InitializeMessages();
		// The shell is its own binding context, so XAML bindings such as PrestamosIsVisible
		// resolve against this instance.
		BindingContext = this;
		Navigating += OnNavigating;
	}

	private void OnNavigating(object sender, ShellNavigatingEventArgs e)
	{
		var propiedades = new Dictionary<string, string>
		{
			{ "From", e.Current.Location.ToString() },
			{ "To", e.Target.Location.ToString() },
			{ "Type", e.Source.ToString() }
		};

		// All slashes are removed from both locations, so a move from "//CuentaPage" to
		// "//LoginPage" is logged as "From CuentaPage To LoginPage".
		Analytics.TrackEvent($"From {textoSinDiagonales(e.Current.Location.ToString())} To {textoSinDiagonales(e.Target.Location.ToString())}");

		if (e.Source == ShellNavigationSource.PopToRoot)
		{
			string fromLocation = e.Current.Location.OriginalString;
			string toLocation = e.Target.Location.OriginalString;

			// A pop-to-root that starts from CuentaPage is left unchanged and needs no deferral.
			if (!fromLocation.EndsWith("CuentaPage"))
			{
				// The deferral is completed on every path below, whether the navigation is
				// cancelled or allowed to continue.
				var deferral = e.GetDeferral();

				// When leaving these pages, the pop is replaced with a back navigation carrying
				// newLogin=false. A target that already ends with "false" is let through instead
				// of being cancelled again.
				if (fromLocation.EndsWith("NotificationPage") || fromLocation.EndsWith("RedDescuentoPage") || fromLocation.EndsWith("PrestamosPage"))
				{
					if (!toLocation.EndsWith("false"))
					{
						e.Cancel();
						deferral.Complete();
						GoToAsync("..?newLogin=false");
						return;
					}
				}

				// "RedDescuentosPage" is a different route from "RedDescuentoPage" above, and
				// neither name is a suffix of the other. This page gets newLogin=true instead.
				if (fromLocation.EndsWith("RedDescuentosPage"))
				{
					if (!toLocation.EndsWith("true"))
					{
						e.Cancel();
						deferral.Complete();
						GoToAsync("..?newLogin=true");
						return;
					}
				}

				deferral.Complete();
			}
		}

		// This is a substring test on the target of any navigation source, so routes such as
		// "RegistroMembresiaPage", "MisPrestamosPage" and "DetallePrestamoPage" all match. The
		// flag is only set to true here and is never cleared.
		if (e.Target.Location.OriginalString.Contains("Membresia") || e.Target.Location.OriginalString.Contains("Prestamo"))
		{
			_settingsService.ShowSplash = true;
		}

	}

	/// <summary>
	/// Copies every character except '/' into a new string, one at a time. An empty input returns
	/// an empty string, and "//A/B" becomes "AB".
	/// </summary>
	private string textoSinDiagonales(string texto)
	{
		string result = "";
		foreach (var item in texto)
		{
			if(item != '/')
			{
				result += item;
			}
		}
		return result;
	}

	/// <summary>
	/// This runs each time the handler changes, and the navigation service is initialised only when
	/// a handler is present. Being async void, any exception from InitializeAsync is not returned
	/// to a caller.
	/// </summary>
	protected async override void OnHandlerChanged()
	{
		base.OnHandlerChanged();

		if (Handler != null)
		{
			await _navigationService.InitializeAsync();
		}
	}

	private void InitializeMessages()
	{
		// Only messages sent with a Shell sender type under this key and with a bool payload reach
		// the handler. The subscription is tied to this shell instance.
		MessagingCenter.Subscribe<Shell, bool>(this, "SetPrestamosIsVisible", (shell, prestamosIsVisible) =>
		{
			PrestamosIsVisible = prestamosIsVisible;
		});
	}

	/// <summary>
	/// Each route name is the same as its page's class name, and the suffix checks in OnNavigating
	/// depend on those names.
	/// </summary>
	public static void InitializeRouting()
	{
		Routing.RegisterRoute("CuentaPage", typeof(CuentaPage));
		Routing.RegisterRoute("IntroPage", typeof(IntroPage));
		Routing.RegisterRoute("LoginPage", typeof(LoginPage));
		Routing.RegisterRoute("NotificationPage", typeof(NotificationPage));
		Routing.RegisterRoute("MovimientosPage", typeof(MovimientosPage));
		Routing.RegisterRoute("TransferenciaPage", typeof(TransferenciaPage));
		Routing.RegisterRoute("RetiroAutoServicio", typeof(RetiroAutoServicio));
		Routing.RegisterRoute("ComprobantePage", typeof(ComprobantePage));
		Routing.RegisterRoute("ComprobanteRetiroAutoPage", typeof(ComprobanteRetiroAutoPage));
		Routing.RegisterRoute("QRScanPage", typeof(QRScanPage));
		Routing.RegisterRoute("RedDescuentoPage", typeof(RedDescuentoPage));
		Routing.RegisterRoute("CuentaPage", typeof(CuentaPage));
		Routing.RegisterRoute("BiometricoPage", typeof(BiometricoPage));
		Routing.RegisterRoute("RecuperaCodigoPage", typeof(RecuperaCodigoPage));
		Routing.RegisterRoute("ServiciosRecurrentesPage", typeof(ServiciosRecurrentesPage));
		Routing.RegisterRoute("ServicioProveedorPage", typeof(ServicioProveedorPage));
		Routing.RegisterRoute("PagoServicioPage", typeof(PagoServicioPage));
		Routing.RegisterRoute("SegurosPage", typeof(SegurosPage));
		Routing.RegisterRoute("SeguroPage", typeof(SeguroPage));
		Routing.RegisterRoute("AsistenciasPage", typeof(AsistenciasPage));
		Routing.RegisterRoute("AsistenciaPage", typeof(AsistenciaPage));
		Routing.RegisterRoute("BeneficiosEspecialesPage", typeof(BeneficiosEspecialesPage));
		Routing.RegisterRoute("WebViewPage", typeof(WebViewPage));
		Routing.RegisterRoute("BeneficioEspecialPage", typeof(BeneficioEspecialPage));
		Routing.RegisterRoute("ComprobanteServicioPage", typeof(ComprobanteServicioPage));
		Routing.RegisterRoute("CategoriasPage", typeof(CategoriasPage));
		Routing.RegisterRoute("DetalleCategoriaPage", typeof(DetalleCategoriaPage));
		Routing.RegisterRoute("ComprobantePage", typeof(ComprobantePage));
		Routing.RegisterRoute("ComprobanteRetiroAutoPage", typeof(ComprobanteRetiroAutoPage));
		Routing.RegisterRoute("ComprobanteMovimientoPage", typeof(ComprobanteMovimientoPage));
		Routing.RegisterRoute("TrabajoPage", typeof(TrabajoPage));
		Routing.RegisterRoute("RedDescuentosPage", typeof(RedDescuentosPage));
		Routing.RegisterRoute("NotificacionDetallePage", typeof(NotificacionDetallePage));
		Routing.RegisterRoute("ImagePage", typeof(ImagePage));
		Routing.RegisterRoute("RegistroPage", typeof(RegistroPage));
		Routing.RegisterRoute("RegistroMonederoPage", typeof(RegistroMonederoPage));
		Routing.RegisterRoute("RegistroMembresiaPage", typeof(RegistroMembresiaPage));
		Routing.RegisterRoute("DatosPersonalesPage", typeof(DatosPersonalesPage));
		Routing.RegisterRoute("SelfieCameraPage", typeof(SelfieCameraPage));
		Routing.RegisterRoute("RegistroEmailTelefonoPage", typeof(RegistroEmailTelefonoPage));
		Routing.RegisterRoute("TipoIDPage", typeof(TipoIDPage));
		Routing.RegisterRoute("FormularioMembresiaPage", typeof(FormularioMembresiaPage));
		Routing.RegisterRoute("SelfiePage", typeof(SelfiePage));
		Routing.RegisterRoute("ContrasenaPage", typeof(ContrasenaPage));
		Routing.RegisterRoute("BienvenidoPage", typeof(BienvenidoPage));
		Routing.RegisterRoute("PrestamosPage", typeof(PrestamosPage));
		Routing.RegisterRoute("ResumenTransaccionPage", typeof(ResumenTransaccionPage));
		Routing.RegisterRoute("AvalesPage", typeof(AvalesPage));
		Routing.RegisterRoute("MisPrestamosPage", typeof(MisPrestamosPage));
		Routing.RegisterRoute("DetallePrestamoPage", typeof(DetallePrestamoPage));
		Routing.RegisterRoute("RecibirPage", typeof(RecibirPage));
		Routing.RegisterRoute("ImageTokenPage", typeof(ImageTokenPage));
		Routing.RegisterRoute("MapPage", typeof(MapPage));
		Routing.RegisterRoute("RecuperaCodigoPage", typeof(RecuperaCodigoPage));
	}
}
