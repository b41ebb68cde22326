using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views.Views.Enrolamiento;
using Obverio.App.Banca.Views.Views.Trabajo;
using SkiaSharp;
using Estado = Server.Estado;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Issue 15: work — clock in/out with face and position, HR documents (as Ana).</summary>
[Collection(Telefono.Nombre)]
public class Issue15Tests
{
    const string Entrada = "U+E998", Salida = "U+E999";

    sealed class Ana : IDisposable
    {
        public readonly BancaPhone Phone;
        public readonly Estado Estado;
        public readonly JsonObject Cliente;
        readonly Microsoft.AspNetCore.Builder.WebApplication server;

        public Ana(Action<Estado> datos = null)
        {
            server = global::Server.ServidorApi.Iniciar("--urls", "http://127.0.0.1:0");
            Estado = server.Services.GetRequiredService<Estado>();
            Cliente = Estado.Cliente(1001);
            datos?.Invoke(Estado);
            Phone = BancaPhone.Start(server.Urls.First() + "/", Directory.CreateTempSubdirectory("obverio-").FullName);
            Sesion.IniciarSesion(Phone);
            Phone.Tap("Trabajo");
            Assert.True(Phone.WaitFor(() => Phone.CurrentPage is TrabajoPage && Phone.Show().Contains("Recibos de nómina")), Phone.Show());
        }

        public void Dispose()
        {
            Phone.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
        }

        public void Ve(string texto) => Assert.True(Phone.WaitFor(() => Phone.Show().Contains(texto)), Phone.Show());

        /// <summary>The user does each face challenge in front of the camera.</summary>
        public void Rostro(string foto)
        {
            Assert.True(Phone.WaitFor(() => Phone.CurrentPage is RetosFacialesCameraPage), Phone.Show());
            bool Espera() => Phone.WaitFor(() => Phone.CurrentPage is not RetosFacialesCameraPage || Phone.Show().Contains("la cámara espera una foto"));
            for (var i = 0; i < 6 && Espera() && Phone.CurrentPage is RetosFacialesCameraPage; i++) Phone.Photo(foto);
        }
    }

    /// <summary>A face photo: light on one side (left, or top) and dark on the other.</summary>
    static string Cara(bool izquierda)
    {
        using var bmp = new SKBitmap(64, 64);
        for (var x = 0; x < 64; x++)
            for (var y = 0; y < 64; y++)
                bmp.SetPixel(x, y, (izquierda ? x : y) < 32 ? SKColors.White : SKColors.Black);
        var f = Path.Combine(Directory.CreateTempSubdirectory("cara-").FullName, "cara.png");
        using (var s = File.Create(f)) bmp.Encode(s, SKEncodedImageFormat.Png, 100);
        return f;
    }

    [Fact]
    public void J37_Enrolamiento_facial_luego_entrada_y_salida_con_rostro_y_posicion()
    {
        using var a = new Ana();
        var cara = Cara(izquierda: true);
        a.Phone.Tap(Entrada); // "-Antes de registrar tu entrada…-": TrabajoPage pops it as the camera page covers it
        a.Rostro(cara);
        a.Ve("Enrolamiento completado exitosamente.");
        Assert.True(a.Estado.Documentos.ContainsKey("1001:rostro"));
        a.Phone.Tap("Ok");

        a.Phone.Position = new Location(19.4194, -99.1617);
        a.Phone.Tap(Entrada);
        a.Rostro(cara);
        a.Ve("Entrada registrada.");
        a.Phone.Tap("Ok");
        a.Ve(Salida);
        a.Phone.Tap(Salida);
        a.Rostro(cara);
        a.Ve("Salida registrada Horas trabajadas: 0:00");
        var checadas = a.Cliente.O("Checadas").ToList();
        Assert.Equal(new[] { "Entrada", "Salida" }, checadas.Select(c => c.S("Tipo")));
        Assert.Equal(("19.4194", "-99.1617"), (checadas[0].S("Latitud"), checadas[0].S("Longitud")));
        Assert.Contains("Av. Juárez", checadas[0].S("Ubicacion"));
        a.Phone.Tap("Ok");
        a.Ve(Entrada);
    }

    [Fact]
    public void J37_Rostro_distinto_y_sin_posicion_no_registran()
    {
        using var a = new Ana(e => e.Documentos["1001:rostro"] = File.ReadAllBytes(Cara(izquierda: true)));
        a.Phone.Tap(Entrada);
        a.Rostro(Cara(izquierda: false));
        a.Ve("-Tu rostro no coincide con el registrado");
        a.Phone.Tap("Ok");

        a.Phone.Position = null;
        a.Phone.Tap(Entrada);
        a.Rostro(Cara(izquierda: true));
        a.Ve("Error al obtener la ubicación del dispositivo");
        Assert.Empty(a.Cliente.O("Checadas"));
        Assert.Contains(Entrada, a.Phone.Show());
    }

    [Fact]
    public void J38_Documentos_de_RH_en_el_cajon_se_abren_y_categoria_vacia_no_muestra_nada()
    {
        using var a = new Ana();
        Assert.DoesNotContain("Uso interno RH", a.Phone.Show());
        a.Phone.Tap("Constancias");
        Assert.DoesNotContain("quincena", a.Phone.Show());

        a.Phone.Tap("Recibos de nómina");
        a.Ve("Recibo 2a quincena");
        a.Phone.Tap("Recibo 2a quincena");
        Assert.Contains("(dispositivo) abre https://rh.obverio.example/docs/recibo-q2.pdf", a.Phone.Log);
    }
}
