// Stands in for the AndroidX bindings MainActivity calls: AppCompatDelegate.DefaultNightMode
// (AndroidX.AppCompat.App), ContextCompat.CheckSelfPermission (AndroidX.Core.Content) and
// ActivityCompat.RequestPermissions (AndroidX.Core.App).
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidX.AppCompat.App
{
    public abstract class AppCompatDelegate
    {
        public const int ModeNightNo = 1;

        public static int DefaultNightMode { get; set; }
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat
    {
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            return Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        // The system dialog is the device's; the user allows, as on a first start.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            foreach (var permission in permissions)
            {
                Granted.Add(permission);
            }
        }
    }
}
