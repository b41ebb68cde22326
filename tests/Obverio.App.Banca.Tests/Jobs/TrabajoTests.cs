/*
 * Exercises the work section for client 1001: face enrolment, clock-in and clock-out that each
 * need a face match and a device position, and the HR document drawer. The nested fixture starts
 * the phone and test server, optionally seeding state first, logs in and waits until the work page
 * is showing. Disposing the fixture stops the server. The tests then drive the phone and check the
 * stored face, the check records and the phone log.
 */
using System.Text.Json.Nodes;
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views.Views.Trabajo;
using Estado = Server.Estado;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Work — clock in/out with face and position, HR documents (as Ana).</summary>
[Collection(Telefono.Nombre)]
public class TrabajoTests
{
    /// <summary>
    /// Screen text of the clock-in and clock-out buttons. Salida shows after a clock-in and Entrada
    /// again after a clock-out.
    /// </summary>
    const string Entrada = "U+E998", Salida = "U+E999";

    sealed class Ana : IDisposable
    {
        public readonly BancaPhone Phone;
        public readonly Estado Estado;
        public readonly JsonObject Cliente;
        readonly IDisposable server;

        /// <summary>
        /// When a callback is given, it is passed to startup so a test can place data, such as an
        /// enrolled face, before logging in.
        /// </summary>
        public Ana(Action<Estado> datos = null)
        {
            (Phone, server, Estado) = Telefono.Iniciar(datos);
            Cliente = Estado.Cliente(1001);
            Sesion.IniciarSesion(Phone);
            Phone.Tap("Trabajo");
            Assert.True(Phone.WaitFor(() => Phone.CurrentPage is TrabajoPage && Phone.Show().Contains("Recibos de nómina")), Phone.Show());
        }

        public void Dispose() => server.Dispose();
    }

    [Fact]
    public void Enrolamiento_facial_luego_entrada_y_salida_con_rostro_y_posicion()
    {
        using var a = new Ana();
        var cara = Sesion.Foto("izquierda");
        a.Phone.Tap(Entrada); // "-Antes de registrar tu entrada…-": TrabajoPage pops it as the camera page covers it
        a.Phone.Retos(cara);
        a.Phone.Ve("Enrolamiento completado exitosamente.");
        // Enrolment stores the face as the document keyed 1001:rostro.
        Assert.True(a.Estado.Documentos.ContainsKey("1001:rostro"));
        a.Phone.Tap("Ok");

        // The position is set before clocking in because each check record stores its latitude,
        // longitude and an address.
        a.Phone.Position = new Location(19.4194, -99.1617);
        a.Phone.Tap(Entrada);
        a.Phone.Retos(cara);
        a.Phone.Aviso("Entrada registrada.");
        a.Phone.Ve(Salida);
        a.Phone.Tap(Salida);
        a.Phone.Retos(cara);
        // Hours are 0:00 because the clock-out follows the clock-in at once.
        a.Phone.Ve("Salida registrada Horas trabajadas: 0:00");
        var checadas = a.Cliente.O("Checadas").ToList();
        Assert.Equal(new[] { "Entrada", "Salida" }, checadas.Select(c => c.S("Tipo")));
        Assert.Equal(("19.4194", "-99.1617"), (checadas[0].S("Latitud"), checadas[0].S("Longitud")));
        Assert.Contains("Av. Juárez", checadas[0].S("Ubicacion"));
        a.Phone.Tap("Ok");
        a.Phone.Ve(Entrada);
    }

    [Fact]
    public void Rostro_distinto_y_sin_posicion_no_registran()
    {
        // Seeding the face skips enrolment, so the first tap goes straight to matching, where the
        // arriba photo fails.
        using var a = new Ana(e => e.Documentos["1001:rostro"] = File.ReadAllBytes(Sesion.Foto("izquierda")));
        a.Phone.Tap(Entrada);
        a.Phone.Retos(Sesion.Foto("arriba"));
        a.Phone.Aviso("-Tu rostro no coincide con el registrado");

        // With no position the attempt fails after the face matches, and neither failed attempt
        // leaves a check record.
        a.Phone.Position = null;
        a.Phone.Tap(Entrada);
        a.Phone.Retos(Sesion.Foto("izquierda"));
        a.Phone.Ve("Error al obtener la ubicación del dispositivo");
        Assert.Empty(a.Cliente.O("Checadas"));
        Assert.Contains(Entrada, a.Phone.Show());
    }

    [Fact]
    public void Documentos_de_RH_en_el_cajon_se_abren_y_categoria_vacia_no_muestra_nada()
    {
        using var a = new Ana();
        // That category's document is never listed, and the Constancias category shows no entries.
        Assert.DoesNotContain("Uso interno RH", a.Phone.Show());
        a.Phone.Tap("Constancias");
        Assert.DoesNotContain("quincena", a.Phone.Show());

        a.Phone.Tap("Recibos de nómina");
        a.Phone.Ve("Recibo 2a quincena");
        a.Phone.Tap("Recibo 2a quincena");
        // Opening a receipt is handed to the device, as the phone log records, rather than shown
        // in an app page.
        Assert.Contains("(dispositivo) abre https://rh.obverio.example/docs/recibo-q2.pdf", a.Phone.Log);
    }
}
