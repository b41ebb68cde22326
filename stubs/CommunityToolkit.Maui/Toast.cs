// Stand-in for CommunityToolkit.Maui (Alerts.Toast, Core.IToast, Core.ToastDuration). There is no
// screen to show a toast on: Show records it, and the host reads Toast.Shown (last = newest).
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToast
    {
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        public static List<Toast> Shown { get; } = new();

        public string Text { get; init; }
        public ToastDuration Duration { get; init; }
        public double TextSize { get; init; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            Shown.Add(this);
            return Task.CompletedTask;
        }
    }
}
