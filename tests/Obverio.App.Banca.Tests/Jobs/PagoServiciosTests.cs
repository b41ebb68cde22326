/*
 * Tests paying a service from account 2001. The first test pays a new service, saves it as
 * frequent and reopens it; the second walks through a disabled feature, missing data, a wrong NIP
 * and a rejected payment. Both read the account's live JSON before and after, so the balance check
 * compares what the server booked against the starting value.
 */
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.ViewModels.PagoServicios;
using Obverio.App.Banca.Views.Views.PagoServicios;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Paying a service, as Ana from her account 2001.</summary>
[Collection(Telefono.Nombre)]
public class PagoServiciosTests
{
    /// <summary>Inicio: her card, the fingerprint, then the account's "Servicios" tile.</summary>
    static string Servicios(BancaPhone phone)
    {
        phone.AbrirCuenta("8219");
        // Returns the screen text after the tap, so a disabled-feature notice can be asserted.
        return phone.Tap("Servicios");
    }

    static void Llenar(BancaPhone phone, string referencia, string concepto, string importe)
    {
        phone.Type("Ingresa la referencia", referencia);
        phone.Type("Ingresa el teléfono", "5512345678");
        phone.Type("Ingresa el concepto", concepto);
        // The amount field is the one found by the text 0.
        phone.Type("0", importe);
    }

    [Fact]
    public void Paga_un_servicio_nuevo_lo_guarda_como_frecuente_y_Finalizar_vuelve_a_Inicio()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        var ana = estado.Cliente(1001);
        var cuenta = ana.Por("Cuentas", "IdCuentaAhorro", 2001);
        var saldo = cuenta.D("SaldoAhorro");
        Sesion.IniciarSesion(phone);
        Servicios(phone);
        phone.En<ServiciosRecurrentesPage>();
        phone.Tap("Nuevo");
        phone.Ve("Telmex");
        phone.Tap("Telmex");
        // WaitFor polls until the payment page is current and its help icon is drawn, since
        // neither is certain right after the tap.
        Assert.True(phone.WaitFor(() => phone.CurrentPage is PagoServicioPage && phone.Show().Contains("#AyudaIcon")), phone.Show());

        phone.Tap("AyudaIcon");
        phone.En<ImageTokenPage>();
        // The help image comes from the view model, read through phone.Ui, and its path names the
        // chosen service.
        Assert.EndsWith("/img/ayuda-telmex-1D4ED8.png", phone.Ui(() => ((ImageTokenViewModel)phone.CurrentPage.BindingContext).ImagePath));
        phone.Back();

        phone.En<PagoServicioPage>();
        Llenar(phone, "5591234567", "Teléfono casa", "412.50");
        // The typed amount is shown formatted with two decimals.
        Assert.Contains("Importe\n$412.50", phone.Show());
        phone.Toggle("Guardar como servicio recurrente");
        phone.Tap("Continuar");
        phone.Nip("1234");
        phone.En<ComprobanteServicioPage>();
        var recibo = phone.Show();
        foreach (var dato in new[] { "Telmex", "Recibo telefónico", "Teléfono casa", "5591234567", "$418.50" }) Assert.Contains(dato, recibo);
        // 418.50 − 412.50 = 6.00 is charged beyond the amount typed, and the receipt shows that
        // total.
        Assert.Equal(saldo - 418.50m, cuenta.D("SaldoAhorro"));
        // The payment's location record uses Operacion "7".
        Assert.Equal("7", ana.O("Ubicaciones").Last().S("Operacion"));
        Assert.Contains(ana.O("Recurrentes"), r => r.S("Servicio") == "Telmex" && r.O("Paquetes").Any(p => p.S("Referencia") == "5591234567"));

        phone.Tap("Finalizar");
        phone.En<InicioPage>();
        Servicios(phone);
        // The saved service now appears on the frequent list, and tapping it opens the payment
        // page directly.
        Assert.True(phone.WaitFor(() => phone.CurrentPage is ServiciosRecurrentesPage && phone.Show().Contains("Telmex")), phone.Show());
        phone.Tap("Telmex");
        phone.En<PagoServicioPage>();
        phone.Back();
        phone.En<ServiciosRecurrentesPage>();

        // a top-up: its amount is picked, and its payment page opens with its help too
        phone.Tap("Nuevo");
        phone.Ve("Telcel");
        phone.Tap("Telcel");
        phone.Ve("Recarga $100");
        phone.Tap("Recarga $100");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is PagoServicioPage && phone.Show().Contains("#AyudaIcon")), phone.Show());
    }

    [Fact]
    public void Servicio_apagado_datos_incompletos_NIP_y_pago_rechazado_muestran_su_mensaje()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        var cuenta = estado.Cliente(1001).Por("Cuentas", "IdCuentaAhorro", 2001);
        var saldo = cuenta.D("SaldoAhorro");
        // Server flag for the feature; changing it later takes effect on the next tap without
        // restarting.
        var bandera = estado.D["App"]!["pagoServicio"]!;
        (bandera["habilitado"], bandera["mensaje"]) = (false, "El pago de servicios está en mantenimiento.");
        Sesion.IniciarSesion(phone);
        Assert.Contains("El pago de servicios está en mantenimiento.", Servicios(phone));
        phone.Tap("Ok");

        bandera["habilitado"] = true;
        phone.Tap("Servicios");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is ServiciosRecurrentesPage && phone.Show().Contains("CFE")), phone.Show());
        phone.Tap("CFE"); // her frequent service has one package: straight to the payment
        phone.En<PagoServicioPage>();
        phone.Aviso("Continuar", "Debes de llenar todos los datos para continuar");
        // 99999 is more than the account holds, so the payment is rejected even after a correct
        // NIP.
        Llenar(phone, "012345678901", "Luz", "99999");
        phone.Tap("Continuar");
        // Continuar without a code asks for it.
        phone.Aviso("Continuar", "Introduce el código de seguridad");
        Assert.Contains("-El código de seguridad es incorrecto.-", phone.Nip("9999"));
        phone.Tap("Ok");
        Assert.Contains("Saldo insuficiente para realizar la operación.", phone.Nip("1234"));
        Assert.IsType<PagoServicioPage>(phone.CurrentPage);
        // Neither the wrong NIP nor the rejected payment changes the balance, and the payment page
        // stays open.
        Assert.Equal(saldo, cuenta.D("SaldoAhorro"));
    }
}
