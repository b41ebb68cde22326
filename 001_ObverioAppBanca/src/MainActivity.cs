/*
 * Hosts the app as its Android launcher activity. On creation it stores itself as the static
 * current instance, forces light mode, gives itself to the fingerprint plugin, asks for
 * notification permission and creates the notification channel. While a user is logged in, each
 * touch restarts the session expiry timer. Because the activity is single instance, a tapped
 * notification reaches OnNewIntent. Its extras are packed into a NotificacionP and sent to the
 * Shell under "OpenFromNotificationBar". For a transfer authorization, the code and message are
 * first saved to Preferences and GlobalSetting.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.Core.Content;
using Obverio.App.Banca.Models.Entities.Notificaciones;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;
using Plugin.Fingerprint;
using System.Text.Json;
using Application = Android.App.Application;
using Platform = Microsoft.Maui.ApplicationModel.Platform;

namespace Obverio.App.Banca
{
    [Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleInstance, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : MauiAppCompatActivity
    {
        /// <summary>
        /// Null until the first OnCreate runs; CurrentActivity returns this field.
        /// </summary>
        public static MainActivity instance = null;
        private static readonly string TAG = "MainActivity";
        /// <summary>
        /// Channel id registered by CreateNotificationChannel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "zensarix_notifications";
        internal static readonly int NOTIFICATION_ID = 100001;

        public static MainActivity CurrentActivity
        {
            get
            {
                return instance;
            }
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Assigned before base.OnCreate so CurrentActivity is already set while the base class
            // starts the MAUI app.
            instance = this;
            base.OnCreate(savedInstanceState);
            AppCompatDelegate.DefaultNightMode = AppCompatDelegate.ModeNightNo;
            // The resolver returns this activity so the fingerprint prompt has an activity to
            // attach to.
            CrossFingerprint.SetCurrentActivityResolver(() => this);

            // The permission request does not block, so the channel is created whatever the user
            // answers.
            if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications) != Permission.Granted)
            {
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.PostNotifications }, 0);
            }
            CreateNotificationChannel();
        }
        private void CreateNotificationChannel()
        {

            // Notification channels only exist from API 26, so older devices skip this step.
            if ((int)(Build.VERSION.SdkInt) < 26)
            {
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID, "Notifications", NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            Android.App.NotificationManager notificationManager = (Android.App.NotificationManager)GetSystemService(Android.Content.Context.NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }
        public override void OnUserInteraction()
        {
            base.OnUserInteraction();
            // Touches made before login, or after logout, leave the expiry timer alone.
            if (GlobalSetting.Logeado)
            {
                SessionExpiredManager.RestartSessionExpire();
            }
        }
        /// <summary>
        /// With LaunchMode SingleInstance, a notification tapped while the app runs arrives here
        /// instead of starting a new activity.
        /// </summary>
        protected async override void OnNewIntent(Intent intent)
        {
            try
            {
                // Handle new intent.
                base.OnNewIntent(intent);
                var action = intent.Action;
                var link = intent.DataString;

                string query = "";
                query = intent.GetStringExtra("parameters") ?? string.Empty;
                var screen = intent.GetStringExtra("pageToOpen") ?? string.Empty;
                var title = intent.GetStringExtra("title") ?? string.Empty;
                var message = intent.GetStringExtra("message") ?? string.Empty;
                // Intents without a pageToOpen extra, such as a plain launcher tap, are ignored.
                if (!string.IsNullOrWhiteSpace(screen))
                {
                    var notificacion = new NotificacionP();
                    notificacion.PageToOpen = screen;

                    notificacion.Parameters = query;
                    notificacion.Titulo = title;
                    notificacion.Descripcion = message;
                    if (!string.IsNullOrEmpty(notificacion.Parameters))
                    {
                        // Single quotes become double quotes, so a payload like {'Codigo':'12'}
                        // turns into {"Codigo":"12"}, which JsonSerializer can parse.
                        notificacion.Parameters = notificacion.Parameters.Replace("'", "\"");
                    }

                    if (notificacion.PageToOpen == "AutorizacionTransferencia")
                    {
                        // If the payload is not valid JSON, this throws. The empty catch then
                        // swallows it and no message is sent.
                        AutorizacionTransferencia autorizacionTransferencia = JsonSerializer.Deserialize<AutorizacionTransferencia>(notificacion.Parameters);

                        // The code is stored only if the saved Logeado preference is true.
                        if (Preferences.Get("Logeado", false))
                        {
                            Preferences.Set("AutenticacionCodigo", autorizacionTransferencia.Codigo);
                            Preferences.Set("AutenticacionMensaje", notificacion.Descripcion);
                            GlobalSetting.AutenticacionCodigo = autorizacionTransferencia.Codigo;
                            GlobalSetting.AutenticacionMensaje = notificacion.Descripcion;
                        }
                    }


                    // Runs for every notification with a page, including transfer authorizations,
                    // with Shell.Current as the sender.
                    Microsoft.Maui.Controls.MessagingCenter.Send(Microsoft.Maui.Controls.Shell.Current, "OpenFromNotificationBar", notificacion);
                }
            }
            catch { }
        }
    }
}
