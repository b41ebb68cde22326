using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Models.Helpers;

/// <summary>
/// Inactivity timer of a signed-in session. When it runs out the session ends: the user is no
/// longer Logeado and the Shell goes to the Login route with sessionExpired=true, where
/// IntroViewModel tells the user and offers the fingerprint re-entry.
/// </summary>
public static class SessionExpiredManager
{
    public static TimeSpan TiempoInactividad { get; set; } = TimeSpan.FromMinutes(5);

    private static CancellationTokenSource _cts;

    public static void StartSessionExpire()
    {
        var cts = new CancellationTokenSource();
        Interlocked.Exchange(ref _cts, cts)?.Cancel();
        _ = EsperarAsync(cts);
    }

    public static void StopSessionExpire()
    {
        Interlocked.Exchange(ref _cts, null)?.Cancel();
    }

    public static void RestartSessionExpire()
    {
        StartSessionExpire();
    }

    private static async Task EsperarAsync(CancellationTokenSource cts)
    {
        try
        {
            await Task.Delay(TiempoInactividad, cts.Token);
        }
        catch (TaskCanceledException)
        {
            return;
        }

        if (Interlocked.CompareExchange(ref _cts, null, cts) != cts)
            return;

        GlobalSetting.Logeado = false;
        var app = Application.Current;
        if (app != null)
            await app.Dispatcher.DispatchAsync(() => Shell.Current.GoToAsync("//Login?sessionExpired=true"));
    }
}
