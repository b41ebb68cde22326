// Stands in for Mono.Android's Android.App: the [Activity]/[Application] attributes, Activity (the
// lifecycle callbacks MainActivity overrides), Application (base of MauiApplication) and the
// notification channel types MainActivity creates its channel with.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    // The system (here the host) calls these callbacks; OnCreate and OnNewIntent are protected as on Android.
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        public virtual void OnUserInteraction()
        {
        }
    }

    public class Application : Context
    {
        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate()
        {
        }
    }

    public enum NotificationImportance
    {
        Default = 3,
    }

    public class NotificationChannel
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }

        public string Description { get; set; }
    }

    public class NotificationManager
    {
        internal NotificationManager()
        {
        }

        // No notification shade here: the channel is accepted and nothing is posted to it.
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }
    }
}
