using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.ViewModels;
using Obverio.App.Banca.Views.Views;
using ServidorApi = Server.ServidorApi;
using Estado = Server.Estado;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Issue 10: home, accounts, movements, receipts, statement, card lock, receive, notifications (as Bruno).</summary>
[Collection(Telefono.Nombre)]
public class Issue10Tests
{
    const string Campana = "\uE95C";

    /// <summary>The server (its data arranged first) and the app, signed in as Bruno on his phone.</summary>
    sealed class Bruno : IDisposable
    {
        public readonly BancaPhone Phone;
        public readonly JsonObject Cliente, Cuenta;
        readonly Microsoft.AspNetCore.Builder.WebApplication server;

        public Bruno(Action<JsonObject, JsonObject> datos = null)
        {
            server = ServidorApi.Iniciar("--urls", "http://127.0.0.1:0");
            Cliente = server.Services.GetRequiredService<Estado>().Cliente(1002);
            Cuenta = Cliente.Por("Cuentas", "IdCuentaAhorro", 2003);
            datos?.Invoke(Cliente, Cuenta);
            Phone = BancaPhone.Start(server.Urls.First() + "/", Directory.CreateTempSubdirectory("obverio-").FullName);
            Sesion.IniciarSesion(Phone, "bruno.diaz@correo.mx", "Bruno2024");
        }

        public void Dispose()
        {
            Phone.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
        }

        public bool Espera(string texto, int ms = 20000) => Phone.WaitFor(() => Phone.Show().Contains(texto), ms);

        /// <summary>Taps the card on Inicio and answers the fingerprint sensor.</summary>
        public void AbrirCuenta(string huella = "ok")
        {
            Phone.Tap("5775");
            Assert.True(Espera("lector de huella"), Phone.Show());
            Phone.Finger(huella);
            if (huella == "ok") Assert.True(Phone.WaitFor(() => Phone.CurrentPage is CuentaPage), Phone.Show());
        }
    }

    [Fact]
    public void J13_Inicio_muestra_cliente_tarjeta_con_imagenes_atajos_descuentos_y_Prestamo()
    {
        using var b = new Bruno();
        Assert.True(b.Espera("Hola, Bruno"), b.Phone.Show());
        var pantalla = b.Phone.Show();
        Assert.Contains("**** **** **** 5775", pantalla);
        Assert.Contains("$7,250.00", pantalla);
        foreach (var atajo in new[] { "Asistencias", "Seguros", "Préstamos", "Trabajo", "Membresía" }) Assert.Contains(atajo, pantalla);
        Assert.Contains("Tacos El Güero", pantalla);
        Assert.Contains("Préstamo  Perfil", pantalla);
        Assert.True(b.Phone.WaitFor(() => b.Phone.Images.Count >= 2), string.Join(",", b.Phone.Images));
    }

    [Fact]
    public void J13_Inicio_sin_NIP_pide_crearlo_y_sin_prestamos_oculta_atajo_y_pestana()
    {
        using var b = new Bruno((c, _) =>
        {
            c["Nip"] = "";
            foreach (var m in c.Root["Membresias"]!.AsArray()) m!["Prestamos"] = false;
        });
        Assert.True(b.Espera("Recupera tu código de seguridad"), b.Phone.Show());
        var pantalla = b.Phone.Show();
        Assert.DoesNotContain("Préstamos", pantalla);
        Assert.DoesNotContain("Préstamo  Perfil", pantalla);
    }

    [Fact]
    public void J14_Abrir_cuenta_con_NIP_Ver_todos_pagina_de_20_y_busca()
    {
        using var b = new Bruno((_, cta) =>
        {
            var movs = cta["Movimientos"]!.AsArray();
            for (var i = 0; i < 25; i++)
                movs.Add(new JsonObject { ["IdTransaccion"] = 900000 + i, ["FechaAlta"] = DateTime.Now.AddDays(-60 - i).ToString("s"), ["Concepto"] = $"Compra {i}",
                    ["Monto"] = -10, ["IdEstatus"] = 2, ["Estatus"] = "Liquidado", ["ClaveRastreo"] = "T" + i });
        });
        b.AbrirCuenta("cancel");
        Assert.True(b.Espera("Necesitamos validar tu identidad"), b.Phone.Show());
        b.Phone.Type("SecurityEntry", "5678");
        b.Phone.Tap("Continuar");
        Assert.True(b.Phone.WaitFor(() => b.Phone.CurrentPage is CuentaPage), b.Phone.Show());
        Assert.True(b.Espera("Pago Telmex - Recibo telefónico"), b.Phone.Show());
        Assert.Contains("$7,250.00", b.Phone.Show());

        b.Phone.Tap("Ver todos");
        Assert.True(b.Phone.WaitFor(() => b.Phone.CurrentPage is MovimientosPage), b.Phone.Show());
        int Filas() => b.Phone.Show().Split('\n').Count(l => l.StartsWith("- (tocar)"));
        Assert.True(b.Phone.WaitFor(() => Filas() == 20), b.Phone.Show());
        b.Phone.Scroll("MovimientosListView");
        Assert.True(b.Phone.WaitFor(() => Filas() == 29), b.Phone.Show());

        b.Phone.Type("Buscar", "telmex");
        Assert.True(b.Phone.WaitFor(() => Filas() == 1), b.Phone.Show());
        Assert.Contains("Pago Telmex - Recibo telefónico", b.Phone.Show());
    }

    [Fact]
    public void J15_Comprobante_de_cada_movimiento_tocado_desde_la_cuenta()
    {
        using var b = new Bruno();
        b.AbrirCuenta();
        Assert.True(b.Espera("SPEI enviado - Comida"), b.Phone.Show());
        b.Phone.Tap("SPEI enviado - Comida");
        Assert.True(b.Espera("OBV100010"), b.Phone.Show());
        var pantalla = b.Phone.Show();
        Assert.Contains("Ana Sofía López Hernández", pantalla);
        Assert.Contains("**** 1171", pantalla);
        Assert.Contains("$ 450.00", pantalla);

        b.Phone.Back();
        Assert.True(b.Phone.WaitFor(() => b.Phone.CurrentPage is CuentaPage), b.Phone.Show());
        b.Phone.Tap("Pago Telmex - Recibo telefónico");
        Assert.True(b.Espera("$ 389.00"), b.Phone.Show());
        Assert.IsType<ComprobantePage>(b.Phone.CurrentPage);
    }

    [Fact]
    public void J16_Estado_de_cuenta_del_mes_con_NIP_y_OTP_se_guarda_y_se_abre()
    {
        using var b = new Bruno();
        b.AbrirCuenta();
        b.Phone.Tap("Más");
        b.Phone.Tap("Estado de cuenta");
        Assert.True(b.Espera("Seleccione una opción"), b.Phone.Show());
        var mes = b.Phone.Ui(() => ((CuentaViewModel)b.Phone.CurrentPage.BindingContext).EstadoCuentaMeses[0].Etiqueta);
        b.Phone.Pick("Seleccione", mes);
        b.Phone.Tap("Continuar");
        b.Phone.Type("Ingresa tu código de seguridad", "5678");
        b.Phone.Tap("Confirmar");

        var pdf = Path.Combine(b.Phone.DataDir, "files", $"EstadoCuenta_{mes.Replace(" ", "")}.pdf");
        Assert.True(b.Phone.WaitFor(() => b.Phone.Log.Any(l => l.Contains("abre el archivo") && l.Contains(pdf))), string.Join("\n", b.Phone.Log));
        Assert.StartsWith("%PDF", File.ReadAllText(pdf));
    }

    [Fact]
    public void J17_Candado_con_NIP_bloquea_la_tarjeta_en_el_servidor_y_en_la_tarjeta()
    {
        using var b = new Bruno();
        Assert.True(b.Espera("Bloquear"), b.Phone.Show());
        b.Phone.Tap("Bloquear");
        Assert.True(b.Espera("Bloquear tarjeta"), b.Phone.Show());
        b.Phone.Type("SecurityEntry2", "5678");
        b.Phone.Tap("Bloquear tarjeta");
        Assert.True(b.Espera("Tarjeta bloqueada."), b.Phone.Show());
        Assert.Equal(2, b.Cuenta.L("EstatusTarjeta"));

        b.Phone.Tap("Ok");
        // the switch follows the new state without asking for the NIP again
        Assert.False(b.Espera("Desbloquear tarjeta", 2500), b.Phone.Show());
        var pantalla = b.Phone.Show();
        Assert.Contains("Desbloquear  (tocar)", pantalla);
        Assert.Contains("(sí)", pantalla);
    }

    [Fact]
    public void J18_Recibir_lista_CLABE_y_tarjeta_y_copiar_avisa()
    {
        using var b = new Bruno();
        b.AbrirCuenta();
        b.Phone.Tap("Recibir");
        Assert.True(b.Phone.WaitFor(() => b.Phone.CurrentPage is RecibirPage), b.Phone.Show());
        Assert.True(b.Espera("646180000205577120"), b.Phone.Show());
        Assert.Contains("5315120002055775", b.Phone.Show());

        b.Phone.Tap("Copiar");
        Assert.Contains("(dispositivo) aviso: Número de medio de pago copiado.", b.Phone.Log);
        Assert.Equal("5315120002055775", b.Phone.Ui(() => Clipboard.Default.GetTextAsync().Result));
    }

    [Fact]
    public void J26_Campana_lista_notificaciones_y_abre_el_detalle()
    {
        using var b = new Bruno();
        b.Phone.Tap(Campana);
        Assert.True(b.Espera("Autoriza tu cargo"), b.Phone.Show());
        b.Phone.Tap("Autoriza tu cargo");
        Assert.True(b.Phone.WaitFor(() => b.Phone.CurrentPage is NotificacionDetallePage), b.Phone.Show());
        Assert.Contains("Tienes un cargo por $399.00 de Streaming Plus pendiente de autorizar.", b.Phone.Show());
    }

    [Fact]
    public void Errores_NIP_incorrecto_sin_movimientos_estado_sin_mes_recibir_apagado_y_bandeja_vacia()
    {
        using var b = new Bruno((c, cta) =>
        {
            cta["Movimientos"] = new JsonArray();
            c["Notificaciones"] = new JsonArray();
            c.Root["App"]!["recibir"] = new JsonObject { ["habilitado"] = false, ["mensaje"] = "Recibir no está disponible por ahora." };
        });
        b.Phone.Tap(Campana);
        Assert.True(b.Espera("No se encontraron notificaciones."), b.Phone.Show());
        b.Phone.Back();
        Assert.True(b.Phone.WaitFor(() => b.Phone.CurrentPage is InicioPage), b.Phone.Show());

        b.AbrirCuenta("cancel");
        Assert.True(b.Espera("Necesitamos validar tu identidad"), b.Phone.Show());
        b.Phone.Type("SecurityEntry", "1111");
        b.Phone.Tap("Continuar");
        Assert.True(b.Espera("-El código de seguridad es incorrecto.-"), b.Phone.Show());
        b.Phone.Tap("Ok");
        b.Phone.Type("SecurityEntry", "5678");
        b.Phone.Tap("Continuar");
        Assert.True(b.Phone.WaitFor(() => b.Phone.CurrentPage is CuentaPage), b.Phone.Show());

        b.Phone.Tap("Ver todos");
        Assert.True(b.Espera("No se encontraron movimientos en esta cuenta"), b.Phone.Show());
        b.Phone.Tap("Ok");
        b.Phone.Tap("Más");
        b.Phone.Tap("Estado de cuenta");
        Assert.True(b.Espera("Seleccione una opción"), b.Phone.Show());
        b.Phone.Tap("Continuar");
        Assert.True(b.Espera("Es necesario seleccionar un rango de mes y año"), b.Phone.Show());
        b.Phone.Tap("Ok");
        b.Phone.Tap("Cancelar");

        b.Phone.Tap("Recibir");
        Assert.True(b.Espera("-Recibir no está disponible por ahora."), b.Phone.Show());
        Assert.IsType<CuentaPage>(b.Phone.CurrentPage);
    }
}
