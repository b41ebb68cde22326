/*
 * Start-of-session routing, which NavigationService carries out through Shell.
 */
namespace Obverio.App.Banca.Views.Services.Navigation;

public interface INavigationService
{
    Task InitializeAsync();
}
