// Stands in for Mono.Android's Android.OS: Bundle (OnCreate's saved state) and Build.VERSION.SdkInt.
namespace Android.OS
{
    public class Bundle
    {
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33,
    }

    public class Build
    {
        public class VERSION
        {
            // The device stood in for runs Android 13 (API 33), where notification channels and the
            // POST_NOTIFICATIONS permission exist.
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }
}
