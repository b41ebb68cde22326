using Obverio.App.Banca.Models.Services.Settings;

namespace Obverio.App.Banca.Views.Services.Navigation;

/// <summary>
/// Shell routing for the start of a session.
/// </summary>
public class NavigationService : INavigationService
{
    /// <summary>
    /// Called by AppShell once its handler is attached: a session that is signed in (a new shell
    /// built for a running session) opens at Inicio, any other start opens at the intro page.
    /// </summary>
    public Task InitializeAsync()
    {
        return Shell.Current.GoToAsync(GlobalSetting.Logeado ? "//Main/Inicio" : "//Login");
    }
}
