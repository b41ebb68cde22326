// In Obverio.App.Banca.Views rather than Views.Helpers: the card controls (Views.Views.Controls)
// find it through their enclosing namespace, ahead of Microsoft.Extensions.DependencyInjection's
// ServiceProvider from the implicit usings.
namespace Obverio.App.Banca.Views;

/// <summary>
/// Resolves services from the app's container for controls that XAML creates without DI.
/// </summary>
public static class ServiceProvider
{
    public static T GetService<T>() => IPlatformApplication.Current.Services.GetService<T>();
}
