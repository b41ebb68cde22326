/*
 * Builds the MAUI app. It first picks an environment, which sets the endpoint, AppCenter secrets
 * and store id in GlobalSetting and starts AppCenter. It then sets brand colors and applies the
 * es-MX culture to the current thread and as the default for new threads. Finally it sets the
 * titles and builds through UseObverio. Since ConfigureEnvironment runs first, analytics and crash
 * reporting are active before the builder runs.
 */
using CommunityToolkit.Maui;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.Extensions.Logging;
using Mopups.Hosting;
using ZXing.Net.Maui.Controls;
using The49.Maui.BottomSheet;
using System.Globalization;
namespace Obverio.App.Banca;

public static class MauiProgram
{
	public static MauiApp CreateMauiApp()
	{
		// The environment is fixed to Production here; switching builds means changing this
		// constant.
		ConfigureEnvironment(AppEnvironment.Production);

		GlobalSetting.PrimaryColor = "#16468d";
		GlobalSetting.SecondaryColor = "#00E6A5";
		GlobalSetting.Culture = CultureInfo.CreateSpecificCulture("es-MX");
		// Only the thread running this method is covered by these two lines.
		System.Threading.Thread.CurrentThread.CurrentCulture = GlobalSetting.Culture;
		System.Threading.Thread.CurrentThread.CurrentUICulture = GlobalSetting.Culture;	
		// Threads created later inherit es-MX through these defaults.
		CultureInfo.DefaultThreadCurrentCulture = GlobalSetting.Culture;
		CultureInfo.DefaultThreadCurrentUICulture = GlobalSetting.Culture;
		GlobalSetting.AppTitle = "Zensarix Digital";
		GlobalSetting.AppTitleShort = "Zensarix";
		return MauiApp.CreateBuilder()
			.UseObverio()
			.Build();
	}

	private static void ConfigureEnvironment(string environment)
	{
		GlobalSetting.Ambiente = environment;
		// A value that matches no case, such as ProductionFriendsAndFamily, falls to default. It
		// leaves the endpoint, secrets and store id unchanged, and AppCenter still starts with
		// whatever secrets they hold.
		switch (environment)
		{
			case AppEnvironment.Development:
				GlobalSetting.DefaultEndpoint = "https://apigateway-mobile-qa.example";
				GlobalSetting.IosSecret = "IOS_APP_SECRET_TEST";
				GlobalSetting.AndroidSecret = "ANDROID_APP_SECRET_TEST";
				GlobalSetting.IdAppTienda = "com.dorvedor.beneficiosandroid.zensarix.ap";
                break;
			case AppEnvironment.QualityAssurance:
				GlobalSetting.IosSecret = "IOS_APP_SECRET_TEST";
				GlobalSetting.AndroidSecret = "ANDROID_APP_SECRET_TEST";
                                GlobalSetting.DefaultEndpoint = "https://apigateway-mobile-qa.example";
				GlobalSetting.IdAppTienda = "com.dorvedor.beneficiosandroid.zensarix.ap";
				break;
			case AppEnvironment.Production:
				GlobalSetting.IosSecret = "IOS_APP_SECRET_PROD";
				GlobalSetting.AndroidSecret = "ANDROID_APP_SECRET_PROD";
                                GlobalSetting.DefaultEndpoint = "https://apigateway-mobile.example";
                                GlobalSetting.IdAppTienda = "com.dorvedor.beneficiosandroid.zensarix";
				break;
			case AppEnvironment.Demomatic:
				GlobalSetting.IosSecret = "IOS_APP_SECRET_TEST";
				GlobalSetting.AndroidSecret = "ANDROID_APP_SECRET_TEST";
                                GlobalSetting.DefaultEndpoint = "http://203.0.113.10:9001/";
                                GlobalSetting.IdAppTienda = "com.dorvedor.beneficiosandroid.zensarix";
                                break;
			default:
				break;
		}
        // The key has the form "ios=<IosSecret>;android=<AndroidSecret>", so AppCenter picks the
        // secret for the running platform. Analytics and Crashes are enabled.
        AppCenter.Start("ios=" + GlobalSetting.IosSecret + ";" + "android=" + GlobalSetting.AndroidSecret, typeof(Analytics), typeof(Crashes));
    }
}

/// <summary>
/// These string constants are the values ConfigureEnvironment switches on and stores in
/// GlobalSetting.Ambiente.
/// </summary>
public class AppEnvironment
{
    public const string Development = "dev";
    public const string QualityAssurance = "qa";
    public const string ProductionFriendsAndFamily = "prodff";
    public const string Production = "prod";
    public const string Demomatic = "demo";
}
