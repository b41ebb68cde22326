using Obverio.App.Banca.Host;
using Obverio.App.Banca.Views;

namespace Obverio.App.Banca.Tests.Host;

/// <summary>Tests that run the app in the phone stand-in share the app's static state (Application.Current, the
/// popup stack…): they are in this collection, which runs alone.</summary>
[CollectionDefinition(Nombre, DisableParallelization = true)]
public class Telefono
{
    public const string Nombre = "Teléfono";

    /// <summary>Starts the server stand-in on a free loopback port (its data arranged first by <paramref name="datos"/>) and
    /// the app against it, in a new data folder; returns also the server's state: what it recorded and the messages it sent.</summary>
    public static (BancaPhone phone, IDisposable server, global::Server.Estado estado) Iniciar(Action<global::Server.Estado> datos = null)
    {
        var server = global::Server.ServidorApi.Iniciar("--urls", "http://127.0.0.1:0");
        var estado = (global::Server.Estado)server.Services.GetService(typeof(global::Server.Estado));
        datos?.Invoke(estado);
        var phone = BancaPhone.Start(server.Urls.First() + "/", Directory.CreateTempSubdirectory("obverio-").FullName);
        return (phone, new Apagar(phone, server), estado);
    }

    sealed class Apagar(BancaPhone phone, Microsoft.AspNetCore.Builder.WebApplication server) : IDisposable
    {
        public void Dispose()
        {
            phone.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
        }
    }
}

[Collection(Telefono.Nombre)]
public class TelefonoTests
{
    [Fact]
    public void Intro_IniciaSesion_llega_a_Login_con_ubicacion_y_avisa_sin_ella()
    {
        var (phone, server, _) = Telefono.Iniciar();
        using var __ = server;
        phone.En<IntroPage>();

        phone.Denied.Add("LocationWhenInUse");
        var pantalla = phone.Tap("Inicia sesión");
        Assert.Contains("Permiso denegado, verifique que haya otorgado el permiso de localización.", pantalla);
        Assert.IsType<IntroPage>(phone.CurrentPage);

        phone.Tap("Ok");
        phone.Denied.Clear();
        phone.Tap("Inicia sesión");
        phone.En<LoginPage>();
    }
}
