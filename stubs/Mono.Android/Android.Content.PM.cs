// Stands in for Mono.Android's Android.Content.PM enums used by MainActivity's [Activity] attribute and
// its permission check. Values are Android's.
namespace Android.Content.PM
{
    public enum LaunchMode
    {
        SingleInstance = 3,
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}
