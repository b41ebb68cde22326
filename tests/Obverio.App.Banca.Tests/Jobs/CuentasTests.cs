/*
 * End-to-end tests of a signed-in customer's screens: home, accounts, movements, receipts,
 * statements, card lock, receiving funds and notifications. Each test builds a Bruno, which starts
 * the server with its data arranged and signs the app in, then drives the phone and checks what it
 * shows, the device log or the server's JSON. Tests that need other data pass a callback that
 * edits the client and account before sign-in, so the app loads the changed data from its first
 * request.
 */
using System.Text.Json.Nodes;
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.ViewModels;
using Obverio.App.Banca.Views.Views;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Home, accounts, movements, receipts, statement, card lock, receive, notifications (as Bruno).</summary>
[Collection(Telefono.Nombre)]
public class CuentasTests
{
    /// <summary>
    /// Passed to Tap in two tests as the target that leads to the notifications list.
    /// </summary>
    const string Campana = "\uE95C";

    /// <summary>The server (its data arranged first) and the app, signed in as Bruno on his phone.</summary>
    sealed class Bruno : IDisposable
    {
        /// <summary>
        /// Cliente and Cuenta hold the server's own JSON nodes, so a test can check what the app
        /// changed on the server, as the card lock test does with EstatusTarjeta.
        /// </summary>
        public readonly BancaPhone Phone;
        public JsonObject Cliente, Cuenta;
        public global::Server.Estado Estado;
        readonly IDisposable server;

        /// <summary>
        /// The callback assigns Cliente (client 1002) and Cuenta (its account 2003) before running
        /// datos. Sign-in comes after Iniciar returns, so any data edits are already in place when
        /// the app first loads.
        /// </summary>
        public Bruno(Action<JsonObject, JsonObject> datos = null)
        {
            (Phone, server, Estado) = Telefono.Iniciar(e =>
            {
                Cliente = e.Cliente(1002);
                Cuenta = Cliente.Por("Cuentas", "IdCuentaAhorro", 2003);
                datos?.Invoke(Cliente, Cuenta);
            });
            Sesion.IniciarSesion(Phone, "bruno.diaz@correo.mx", "Bruno2024");
        }

        public void Dispose() => server.Dispose();
    }

    [Fact]
    public void Inicio_muestra_cliente_tarjeta_con_imagenes_atajos_descuentos_y_Prestamo()
    {
        using var b = new Bruno();
        b.Phone.Ve("Hola, Bruno");
        var pantalla = b.Phone.Show();
        Assert.Contains("**** **** **** 5775", pantalla);
        Assert.Contains("$7,250.00", pantalla);
        foreach (var atajo in new[] { "Asistencias", "Seguros", "Préstamos", "Trabajo", "Membresía" }) Assert.Contains(atajo, pantalla);
        Assert.Contains("Tacos El Güero", pantalla);
        Assert.Contains("Préstamo  Perfil", pantalla);
        // Images load after the screen shows, so this polls; the failure message lists what did
        // load.
        Assert.True(b.Phone.WaitFor(() => b.Phone.Images.Count >= 2), string.Join(",", b.Phone.Images));
    }

    [Fact]
    public void Inicio_sin_NIP_pide_crearlo_y_sin_prestamos_oculta_atajo_y_pestana()
    {
        // An empty Nip and Prestamos off on every membership should bring up the security code
        // prompt and hide both the loans shortcut and the loan tab.
        using var b = new Bruno((c, _) =>
        {
            c["Nip"] = "";
            foreach (var m in c.Root["Membresias"]!.AsArray()) m!["Prestamos"] = false;
        });
        b.Phone.Ve("Recupera tu código de seguridad");
        var pantalla = b.Phone.Show();
        Assert.DoesNotContain("Préstamos", pantalla);
        Assert.DoesNotContain("Préstamo  Perfil", pantalla);
    }

    [Fact]
    public void Abrir_cuenta_con_NIP_Ver_todos_pagina_de_20_y_busca_y_cambia_de_cuenta()
    {
        using var b = new Bruno((c, cta) =>
        {
            // The second account is a deep clone of the first with a new id, number, balance and
            // one movement of its own, so swiping to it must swap the whole movement list.
            var otra = (JsonObject)cta.DeepClone();
            (otra["IdCuentaAhorro"], otra["NoCuenta"], otra["SaldoAhorro"]) = (2009, "5315120002050042", 640);
            otra["Movimientos"] = new JsonArray(new JsonObject { ["IdTransaccion"] = 900100, ["Hace"] = 2, ["Concepto"] = "Traspaso a ahorro", ["Monto"] = 640, ["ClaveRastreo"] = "T900100" });
            c.A("Cuentas").Add(otra);
            var movs = cta["Movimientos"]!.AsArray();
            // The 25 added movements are dated 60 to 84 days back, so they sort after the existing
            // ones.
            for (var i = 0; i < 25; i++)
                movs.Add(new JsonObject { ["IdTransaccion"] = 900000 + i, ["FechaAlta"] = DateTime.Now.AddDays(-60 - i).ToString("s"), ["Concepto"] = $"Compra {i}",
                    ["Monto"] = -10, ["IdEstatus"] = 2, ["Estatus"] = "Liquidado", ["ClaveRastreo"] = "T" + i });
        });
        b.Phone.AbrirCuenta("5775", "cancel");
        b.Phone.Ve("Necesitamos validar tu identidad");
        b.Phone.Type("SecurityEntry", "5678");
        b.Phone.Tap("Continuar");
        b.Phone.En<CuentaPage>();
        b.Phone.Ve("Pago Telmex - Recibo telefónico");
        Assert.Contains("$7,250.00", b.Phone.Show());

        b.Phone.Tap("Ver todos");
        b.Phone.En<MovimientosPage>();
        // Counts rows that end up as lines starting with "- (tocar)" in the screen dump.
        int Filas() => b.Phone.Show().Split('\n').Count(l => l.StartsWith("- (tocar)"));
        Assert.True(b.Phone.WaitFor(() => Filas() == 20), b.Phone.Show());
        b.Phone.Scroll("MovimientosListView");
        // 20 rows on the first page; after scrolling, 29 means the 4 original movements plus the
        // 25 added ones.
        Assert.True(b.Phone.WaitFor(() => Filas() == 29), b.Phone.Show());

        b.Phone.Type("Buscar", "telmex");
        // The search "telmex" must narrow the list to the single Telmex payment.
        Assert.True(b.Phone.WaitFor(() => Filas() == 1), b.Phone.Show());
        Assert.Contains("Pago Telmex - Recibo telefónico", b.Phone.Show());

        // the other account: a swipe of the cards brings its movements
        b.Phone.Back();
        b.Phone.En<CuentaPage>();
        // A swipe with right false moves the carousel to the cloned account.
        b.Phone.Swipe("carouselCards", right: false);
        b.Phone.Ve("► 5315 1200 0205 0042");
        b.Phone.Ve("Traspaso a ahorro");
        Assert.DoesNotContain("Pago Telmex", b.Phone.Show());
        // back from one of its pages, the page still works on the card it shows
        b.Phone.Tap("Recibir");
        b.Phone.Back();
        b.Phone.En<CuentaPage>();
        Assert.True(b.Phone.WaitFor(() => b.Phone.Show().Contains("Traspaso a ahorro")), b.Phone.Show());
        Assert.DoesNotContain("Pago Telmex", b.Phone.Show());
    }

    [Fact]
    public void Comprobante_de_cada_movimiento_tocado_desde_la_cuenta()
    {
        using var b = new Bruno();
        b.Phone.AbrirCuenta("5775");
        b.Phone.Ve("SPEI enviado - Comida");
        b.Phone.Tap("SPEI enviado - Comida");
        b.Phone.Ve("OBV100010");
        var pantalla = b.Phone.Show();
        Assert.Contains("Ana Sofía López Hernández", pantalla);
        Assert.Contains("**** 1171", pantalla);
        Assert.Contains("$ 450.00", pantalla);

        b.Phone.Back();
        b.Phone.En<CuentaPage>();
        b.Phone.Tap("Pago Telmex - Recibo telefónico");
        b.Phone.Ve("$ 389.00");
        Assert.IsType<ComprobantePage>(b.Phone.CurrentPage);
    }

    [Fact]
    public void Estado_de_cuenta_del_mes_con_NIP_y_OTP_se_guarda_y_se_abre()
    {
        using var b = new Bruno();
        b.Phone.AbrirCuenta("5775");
        b.Phone.Tap("Más");
        b.Phone.Tap("Estado de cuenta");
        b.Phone.Ve("Seleccione una opción");
        // Read through Ui because the view model is used on the app's UI thread; the first month's
        // label is the one picked below.
        var mes = b.Phone.Ui(() => ((CuentaViewModel)b.Phone.CurrentPage.BindingContext).EstadoCuentaMeses[0].Etiqueta);
        b.Phone.Pick("Seleccione", mes);
        b.Phone.Tap("Continuar");
        b.Phone.Nip("5678", "Confirmar");

        // The expected file name is the label with its spaces removed, under the data directory's
        // files folder.
        var pdf = Path.Combine(b.Phone.DataDir, "files", $"EstadoCuenta_{mes.Replace(" ", "")}.pdf");
        Assert.True(b.Phone.WaitFor(() => b.Phone.Log.Any(l => l.Contains("abre el archivo") && l.Contains(pdf))), string.Join("\n", b.Phone.Log));
        Assert.StartsWith("%PDF", File.ReadAllText(pdf));
    }

    [Fact]
    public void Candado_con_NIP_bloquea_la_tarjeta_en_el_servidor_y_en_la_tarjeta()
    {
        using var b = new Bruno();
        b.Phone.Ve("Bloquear");
        b.Phone.Tap("Bloquear");
        b.Phone.Ve("Bloquear tarjeta");
        b.Phone.Type("SecurityEntry2", "5678");
        b.Phone.Tap("Bloquear tarjeta");
        b.Phone.Ve("Tarjeta bloqueada.");
        // The server records the lock as status 2 on this account.
        Assert.Equal(2, b.Cuenta.L("EstatusTarjeta"));

        b.Phone.Tap("Ok");
        // the switch follows the new state without asking for the NIP again
        Assert.False(b.Phone.WaitFor(() => b.Phone.Show().Contains("Desbloquear tarjeta"), 2500), b.Phone.Show());
        var pantalla = b.Phone.Show();
        Assert.Contains("Desbloquear  (tocar)", pantalla);
        Assert.Contains("(sí)", pantalla);

        // back on Inicio, the locked card asks for nothing by itself; tapped, only for the fingerprint
        b.Phone.Tap("Perfil");
        b.Phone.Tap("Inicio");
        b.Phone.Tap("5775");
        b.Phone.Ve("lector de huella");
        Assert.DoesNotContain("Desbloquear tarjeta", b.Phone.Show());
    }

    [Fact]
    public void Recibir_lista_CLABE_y_tarjeta_y_copiar_avisa()
    {
        using var b = new Bruno();
        b.Phone.AbrirCuenta("5775");
        b.Phone.Tap("Recibir");
        b.Phone.En<RecibirPage>();
        b.Phone.Ve("646180000205577120");
        Assert.Contains("5315120002055775", b.Phone.Show());

        b.Phone.Tap("Copiar");
        // The copy notice is checked in the device log, and the clipboard is read on the UI
        // thread.
        Assert.Contains("(dispositivo) aviso: Número de medio de pago copiado.", b.Phone.Log);
        Assert.Equal("5315120002055775", b.Phone.Ui(() => Clipboard.Default.GetTextAsync().Result));
    }

    [Fact]
    public void Campana_lista_notificaciones_y_abre_el_detalle()
    {
        using var b = new Bruno();
        b.Phone.Tap(Campana);
        b.Phone.Ve("Autoriza tu cargo");
        b.Phone.Tap("Autoriza tu cargo");
        b.Phone.En<NotificacionDetallePage>();
        Assert.Contains("Tienes un cargo por $399.00 de Streaming Plus pendiente de autorizar.", b.Phone.Show());
    }

    [Fact]
    public void Errores_NIP_incorrecto_sin_movimientos_estado_sin_mes_recibir_apagado_y_bandeja_vacia()
    {
        // Empty movements and notifications, plus Recibir turned off with its own message, let one
        // test walk each empty or refused path.
        using var b = new Bruno((c, cta) =>
        {
            cta["Movimientos"] = new JsonArray();
            c["Notificaciones"] = new JsonArray();
            c.Root["App"]!["recibir"] = new JsonObject { ["habilitado"] = false, ["mensaje"] = "Recibir no está disponible por ahora." };
        });
        b.Phone.Tap(Campana);
        b.Phone.Ve("No se encontraron notificaciones.");
        b.Phone.Back();
        b.Phone.En<InicioPage>();

        b.Phone.AbrirCuenta("5775", "cancel");
        b.Phone.Ve("Necesitamos validar tu identidad");
        // A wrong NIP first, to see the error, then the right one.
        b.Phone.Type("SecurityEntry", "1111");
        b.Phone.Tap("Continuar");
        b.Phone.Aviso("-El código de seguridad es incorrecto.-");
        b.Phone.Type("SecurityEntry", "5678");
        b.Phone.Tap("Continuar");
        b.Phone.En<CuentaPage>();

        b.Phone.Tap("Ver todos");
        b.Phone.Aviso("No se encontraron movimientos en esta cuenta");
        b.Phone.Tap("Más");
        b.Phone.Tap("Estado de cuenta");
        b.Phone.Ve("Seleccione una opción");
        // Continuar with no month picked must be refused with a message.
        b.Phone.Tap("Continuar");
        b.Phone.Aviso("Es necesario seleccionar un rango de mes y año");
        b.Phone.Tap("Cancelar");

        b.Phone.Tap("Recibir");
        b.Phone.Ve("-Recibir no está disponible por ahora.");
        // A refused Recibir shows its message and leaves the app on the account page.
        Assert.IsType<CuentaPage>(b.Phone.CurrentPage);
    }

    [Fact]
    public void Sesion_vencida_al_abrir_la_cuenta_avisa_cierra_la_espera_y_Ver_todos_y_Enviar_no_truenan()
    {
        using var b = new Bruno();
        // Expiring every server session makes the app's next requests fail, which this test relies
        // on.
        foreach (var sesion in b.Estado.Sesiones.Values) sesion.Expira = DateTime.Now;

        b.Phone.AbrirCuenta("5775", "cancel");
        b.Phone.Aviso("Ocurrió un error");
        // After the error the floating waiting view must be closed, not left open.
        Assert.False(((InicioViewModel)b.Phone.CurrentPage.BindingContext).IsFloatingOpen);

        b.Phone.AbrirCuenta("5775");
        b.Phone.Aviso("Ocurrió un error al obtener la información");
        b.Phone.Tap("Ver todos");
        b.Phone.Aviso("No se encontraron movimientos en esta cuenta");
        b.Phone.Tap("Enviar");
        b.Phone.Ve("Selecciona un medio de pago");
        b.Phone.Back();
        Assert.IsType<CuentaPage>(b.Phone.CurrentPage);
    }
}
