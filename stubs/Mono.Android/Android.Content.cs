// Stands in for Mono.Android's Android.Content: Context (base of the activity and the application,
// GetSystemService) and Intent (what a tapped push notification delivers to MainActivity.OnNewIntent).
using Android.App;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";

        private static readonly NotificationManager notificationManager = new NotificationManager();

        public virtual object GetSystemService(string name)
        {
            return name == NotificationService ? notificationManager : null;
        }
    }

    public class Intent
    {
        private readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public string Action { get; }

        // No data URI is set: the notifications carry their payload in the extras.
        public string DataString { get; }

        // The sender of the Intent (here the host) puts the extras.
        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.TryGetValue(name, out var value) ? value : null;
        }
    }
}
