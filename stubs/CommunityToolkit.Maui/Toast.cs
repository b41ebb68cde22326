// Stand-in for CommunityToolkit.Maui (Alerts.Toast, Core.ToastDuration). There is no screen to show a
// toast on: Show records it, and the host reads Toast.Shown (last = newest).
namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast
    {
        public static List<Toast> Shown { get; } = new();

        public string Text { get; init; }

        public static Toast Make(string message, Core.ToastDuration duration = Core.ToastDuration.Short, double textSize = 14) => new() { Text = message };

        public Task Show()
        {
            Shown.Add(this);
            return Task.CompletedTask;
        }
    }
}
