// Stands in for Mono.Android's Android.Manifest.Permission constants (the permission MainActivity asks for).
namespace Android
{
    public sealed class Manifest
    {
        public sealed class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}
