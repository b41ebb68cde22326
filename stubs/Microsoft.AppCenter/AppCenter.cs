// Stand-in for Microsoft.AppCenter (AppCenter.Start, Analytics.Analytics.TrackEvent, Crashes.Crashes).
// Nothing is sent anywhere: it records what it is given (Analytics.Events, readable by the host).
namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static string AppSecret { get; private set; }

        public static void Start(string appSecret, params Type[] services) => AppSecret = appSecret;
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        public static List<(string Name, IDictionary<string, string> Properties)> Events { get; } = new();

        public static void TrackEvent(string name, IDictionary<string, string> properties = null) => Events.Add((name, properties));
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
