// Stand-in for the Mopups package (Mopups.Hosting): the builder call of the start. Nothing to set up
// here: there are no platform handlers.
namespace Mopups.Hosting;

public static class AppHostBuilderExtensions
{
    public static MauiAppBuilder ConfigureMopups(this MauiAppBuilder builder) => builder;
}
