using CommunityToolkit.Maui;
using Mopups.Hosting;
using Mopups.Interfaces;
using Mopups.Services;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using SkiaSharp.Views.Maui.Controls.Hosting;
using The49.Maui.BottomSheet;
using ZXing.Net.Maui.Controls;
using Obverio.App.Banca.Models.Services.Authenticate;
using Obverio.App.Banca.Models.Services.Catalogs.ActividadEconomica;
using Obverio.App.Banca.Models.Services.Catalogs.Bancos;
using Obverio.App.Banca.Models.Services.Catalogs.Pais;
using Obverio.App.Banca.Models.Services.Catalogs.PostalCode;
using Obverio.App.Banca.Models.Services.CodigoSeguridad;
using Obverio.App.Banca.Models.Services.Credito;
using Obverio.App.Banca.Models.Services.Cuentas;
using Obverio.App.Banca.Models.Services.DescuentosCategorias;
using Obverio.App.Banca.Models.Services.Geolocalizacion;
using Obverio.App.Banca.Models.Services.Inicio;
using Obverio.App.Banca.Models.Services.Membresias;
using Obverio.App.Banca.Models.Services.Movimientos;
using Obverio.App.Banca.Models.Services.Notificaciones;
using Obverio.App.Banca.Models.Services.Onboarding;
using Obverio.App.Banca.Models.Services.PagoServicios;
using Obverio.App.Banca.Models.Services.Perfil;
using Obverio.App.Banca.Models.Services.RecuperarPassword;
using Obverio.App.Banca.Models.Services.RelojChecador;
using Obverio.App.Banca.Models.Services.RequestProvider;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Models.Services.Spei;
using Obverio.App.Banca.Models.Services.Tarjeta;
using Obverio.App.Banca.Models.Services.TerminosCondiciones;
using Obverio.App.Banca.Models.Services.Trabajo;
using Obverio.App.Banca.Models.Services.VersionesApp;
using Obverio.App.Banca.Views.Services.Dialog;
using Obverio.App.Banca.Views.Services.Navigation;
using Obverio.App.Banca.Views.Services.Network;
using Obverio.App.Banca.Views.ViewModels.Base;
#if ANDROID
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Obverio.App.Banca.Platforms.Android.Renderers;
using Obverio.App.Banca.Views.Views.Controls;
#endif

namespace Obverio.App.Banca.Views;

public static class MauiProgramExtensions
{
	public static MauiAppBuilder UseObverio(this MauiAppBuilder builder)
	{
		builder
			.UseMauiApp<App>()
			.UseMauiCommunityToolkit()
			.ConfigureMopups()
			.UseBarcodeReader()
			.UseBottomSheet()
			.UseSkiaSharp()
			.UseMauiMaps();
#if ANDROID
		builder.UseMauiCompatibility()
			.ConfigureMauiHandlers(handlers => handlers.AddCompatibilityRenderer(typeof(JustifyLabel), typeof(JustifyLabelRenderer)));
#endif

		// Services: one for the whole app (SettingsService holds the session).
		builder.Services.AddSingleton<ISettingsService, SettingsService>();
		builder.Services.AddSingleton<IRequestProvider, RequestProvider>();
		builder.Services.AddSingleton<IAuthenticateService, AuthenticateService>();
		builder.Services.AddSingleton<IActividadEconomicaService, ActividadEconomicaService>();
		builder.Services.AddSingleton<IBancoService, BancoService>();
		builder.Services.AddSingleton<IPaisService, PaisService>();
		builder.Services.AddSingleton<IPostalCodeService, PostalCodeService>();
		builder.Services.AddSingleton<ICodigoSeguridadService, CodigoSeguridadService>();
		builder.Services.AddSingleton<ICreditoService, CreditoService>();
		builder.Services.AddSingleton<ICuentaService, CuentaService>();
		builder.Services.AddSingleton<ICuentaDestinoService, CuentaDestinoService>();
		builder.Services.AddSingleton<IDescuentoService, DescuentoService>();
		builder.Services.AddSingleton<IGeolocalizacionService, GeolocalizacionService>();
		builder.Services.AddSingleton<IInicioService, InicioService>();
		builder.Services.AddSingleton<IMembresiasService, MembresiasService>();
		builder.Services.AddSingleton<IMovimientoService, MovimientoService>();
		builder.Services.AddSingleton<INotificacionesService, NotificacionesService>();
		builder.Services.AddSingleton<IAccountService, AccountService>();
		builder.Services.AddSingleton<IOnBoardingService, OnBoardingService>();
		builder.Services.AddSingleton<IRegistroService, RegistroService>();
		builder.Services.AddSingleton<IPagoServiciosService, PagoServiciosService>();
		builder.Services.AddSingleton<IPerfilService, PerfilService>();
		builder.Services.AddSingleton<IRecuperaPasswordService, RecuperaPasswordService>();
		builder.Services.AddSingleton<IRelojChecadorService, RelojChecadorService>();
		builder.Services.AddSingleton<ISpeiService, SpeiService>();
		builder.Services.AddSingleton<ITarjetaService, TarjetaService>();
		builder.Services.AddSingleton<ITerminosCondicionesService, TerminosCondicionesService>();
		builder.Services.AddSingleton<ITrabajoService, TrabajoService>();
		builder.Services.AddSingleton<INewAppVersionService, NewAppVersionService>();
		builder.Services.AddSingleton<IFingerprint>(CrossFingerprint.Current);
		builder.Services.AddSingleton<IPopupNavigation>(MopupService.Instance);
		builder.Services.AddSingleton<IDialogService, DialogService>();
		builder.Services.AddSingleton<INavigationService, NavigationService>();
		builder.Services.AddSingleton<INetworkService, NetworkService>();

		// View models, and the pages made from services and view models: a new one for each navigation.
		foreach (var type in typeof(App).Assembly.GetTypes())
		{
			if (type.IsAbstract)
				continue;
			if (type.IsSubclassOf(typeof(ViewModelBase)) || type.IsSubclassOf(typeof(Page)) && type.GetConstructors().Any(c => c.GetParameters().Length > 0
				&& c.GetParameters().All(p => p.ParameterType.IsInterface || p.ParameterType.IsSubclassOf(typeof(ViewModelBase)))))
				builder.Services.AddTransient(type);
		}

		return builder;
	}
}
