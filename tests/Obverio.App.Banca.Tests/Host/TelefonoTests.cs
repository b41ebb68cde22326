using Obverio.App.Banca.Host;
using Obverio.App.Banca.Views;

namespace Obverio.App.Banca.Tests.Host;

/// <summary>Tests that run the app in the phone stand-in share the app's static state (Application.Current, the
/// popup stack…): they are in this collection, which runs alone.</summary>
[CollectionDefinition(Nombre, DisableParallelization = true)]
public class Telefono
{
    public const string Nombre = "Teléfono";

    /// <summary>Starts the server stand-in on a free loopback port and the app against it, in a new data folder.</summary>
    public static (BancaPhone phone, IDisposable server) Iniciar()
    {
        var server = global::Server.ServidorApi.Iniciar("--urls", "http://127.0.0.1:0");
        var phone = BancaPhone.Start(server.Urls.First() + "/", Directory.CreateTempSubdirectory("obverio-").FullName);
        return (phone, new Apagar(phone, server));
    }

    /// <summary>The state of a server started by Iniciar: what it recorded and the messages it sent.</summary>
    public static global::Server.Estado Estado(IDisposable server) =>
        (global::Server.Estado)((Apagar)server).Server.Services.GetService(typeof(global::Server.Estado));

    sealed class Apagar(BancaPhone phone, Microsoft.AspNetCore.Builder.WebApplication server) : IDisposable
    {
        public Microsoft.AspNetCore.Builder.WebApplication Server => server;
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
        var (phone, server) = Telefono.Iniciar();
        using var _ = server;
        Assert.True(phone.WaitFor(() => phone.CurrentPage is IntroPage), phone.Show());

        phone.Denied.Add("LocationWhenInUse");
        var pantalla = phone.Tap("Inicia sesión");
        Assert.Contains("Permiso denegado, verifique que haya otorgado el permiso de localización.", pantalla);
        Assert.IsType<IntroPage>(phone.CurrentPage);

        phone.Tap("Ok");
        phone.Denied.Clear();
        phone.Tap("Inicia sesión");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is LoginPage), phone.Show());
    }
}
