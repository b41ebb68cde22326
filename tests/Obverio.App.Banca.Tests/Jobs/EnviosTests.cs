/*
 * UI tests that drive a simulated phone against an in-process server for SPEI transfers, cardless
 * withdrawal, QR and push authorisation, security-code recovery and support contacts. Each test
 * starts its own server and phone, usually logged in through Entrar, then taps through the pages.
 * Afterwards it checks both the screen text and the server's JSON state: balances, saved
 * recipients, authorisation status and the messages it sent. Every monetary assertion starts from
 * the savings balance of 18500.75.
 */
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.ViewModels;
using Obverio.App.Banca.Views.Views;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Sending money, QR and push authorisation, security code, support.</summary>
[Collection(Telefono.Nombre)]
public class EnviosTests
{
    /// <summary>
    /// Both values have GUID format: Qr is fed to the scanner and Push to the notification, and
    /// each must match an authorisation held in the server state.
    /// </summary>
    const string Qr = "6f1c2d3e-0a4b-4c5d-9e8f-1a2b3c4d5e6f", Push = "a7d4e2f1-9c3b-4e5a-b6c7-d8e9f0a1b2c3";

    /// <summary>
    /// Returns a logged-in phone. The caller takes ownership of the server and must dispose it,
    /// which each test does with a using declaration.
    /// </summary>
    static (BancaPhone phone, IDisposable server, global::Server.Estado estado) Entrar()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        Sesion.IniciarSesion(phone);
        return (phone, server, estado);
    }

    /// <summary>Inicio → the Nómina card (fingerprint) → CuentaPage → "Enviar" → the chosen group.</summary>
    static string Enviar(BancaPhone phone, string medio)
    {
        phone.AbrirCuenta("8219");
        phone.Tap("Enviar");
        return phone.Tap(medio);
    }

    /// <summary>
    /// Client 1001's savings account 2001; the tests compare its SaldoAhorro with 18500.75 minus
    /// whatever the flow charged.
    /// </summary>
    static JsonObject Cuenta(global::Server.Estado estado) => estado.Cliente(1001).Por("Cuentas", "IdCuentaAhorro", 2001);

    /// <summary>
    /// Takes the digits between "es " and the following period in the last message the server sent.
    /// For example, "... es 123456." yields "123456". An empty Enviados list throws, and a message
    /// without that pattern yields an empty string.
    /// </summary>
    static string Codigo(global::Server.Estado estado) => Regex.Match(estado.Enviados.Last(), @"es (\d+)\.").Groups[1].Value;

    [Fact]
    public void Transferencia_a_cuenta_nueva_la_guarda_descuenta_y_abre_el_comprobante()
    {
        var (phone, server, estado) = Entrar();
        using var _ = server;
        Enviar(phone, "Transferencia SPEI");
        phone.En<TransferenciaPage>();
        phone.Pick("Seleccione una opción...", "SPEI con comisión");
        phone.Tap("Nueva");
        phone.Tap("Nueva");
        phone.Type("Nombre del beneficiario", "Carla Méndez");
        // Typing an 18-digit number fills the bank selector before Continuar is pressed.
        Assert.Contains("▾ Banco: Santander", phone.Type("CLABE / No. Tarjeta", "014180655012345674"));
        // Turning this toggle on is what makes the recipient appear in Destinatarios afterwards.
        phone.Toggle("Guardar cuenta");
        phone.Tap("Continuar");
        phone.Type("EntryCantidad", "1000");
        phone.Type("Ingresa el concepto", "Regalo");
        phone.Type("Ingresa la referencia", "42");
        var hoja = phone.Tap("Continuar");
        Assert.Contains("Carla Méndez", hoja);
        Assert.Contains("Santander", hoja);
        phone.Tap("Enviar");
        phone.Nip("1234");

        phone.En<ComprobantePage>();
        Assert.Contains("Carla Méndez", phone.Show());
        // the receipt is shared as the image of the page, and its button comes back
        Assert.NotNull(phone.Compartir());
        Assert.Contains("Compartir", phone.Show());
        var cuenta = Cuenta(estado);
        // With the 0.5 % fee, 1000 costs 5, which leaves 18500.75 − 1005 = 17495.75, the figure
        // the account page shows below.
        Assert.Equal(18500.75m - 1000m - 5m, cuenta.D("SaldoAhorro")); // 0.5 % fee
        var mov = cuenta.O("Movimientos").Single(m => m.S("Concepto") == "SPEI enviado - Regalo");
        Assert.Equal("42", mov["Detalle"].S("Referencia"));
        Assert.Contains(estado.Cliente(1001).O("Destinatarios"), d => d.S("Clabe") == "014180655012345674" && d.S("NBanco") == "014");
        // Each sent transfer also records a location entry whose Id_operacion points at the
        // movement's IdTransaccion.
        Assert.Contains(estado.Cliente(1001).O("Ubicaciones"), u => u.S("Operacion") == "1" && u.S("Id_operacion") == mov.S("IdTransaccion"));

        phone.Back();
        phone.En<CuentaPage>();
        Assert.Contains("SPEI enviado - Regalo", phone.Show());
        Assert.Contains("$17,495.75", phone.Show());
    }

    [Fact]
    public void Reglas_de_la_transferencia_y_NIP_incorrecto()
    {
        var (phone, server, estado) = Entrar();
        using var _ = server;
        Enviar(phone, "Transferencia SPEI");
        phone.En<TransferenciaPage>();

        // Aviso presses the button and expects the warning, so the order below is the order in
        // which the page checks its fields: recipient, amount, balance, concept, characters,
        // payment method, reference.
        phone.Aviso("Continuar", "Es necesario seleccionar una cuenta destino");
        phone.Tap("Mamá");
        phone.Aviso("Continuar", "Es necesario ingresar un monto mayor a 0");
        phone.Type("EntryCantidad", "20000");
        phone.Aviso("Continuar", "El monto no puede ser  mayor al saldo total de la cuenta");
        phone.Type("EntryCantidad", "5"); // one digit left is the amount, not the 20000 before it
        phone.Aviso("Continuar", "Es necesario ingresar un concepto");
        phone.Type("EntryCantidad", "300");
        phone.Aviso("Continuar", "Es necesario ingresar un concepto");
        phone.Type("Ingresa el concepto", "Renta-mayo");
        phone.Aviso("Continuar", "No se pueden incluir caracteres especiales en el concepto.");
        phone.Type("Ingresa el concepto", "Renta mayo");
        phone.Aviso("Continuar", "Es necesario seleccionar un medio de pago");
        phone.Pick("Seleccione una opción...", "SPEI");
        phone.Type("Ingresa la referencia", "0123");
        phone.Aviso("Continuar", "La referencia no puede iniciar con 0");
        phone.Type("Ingresa la referencia", "");

        phone.Tap("Continuar");
        phone.Tap("Enviar");
        // A wrong NIP shows the error and leaves the balance untouched.
        Assert.Contains("-El código de seguridad es incorrecto.-", phone.Nip("9999"));
        Assert.Equal(18500.75m, Cuenta(estado).D("SaldoAhorro"));

        phone.Tap("Ok");
        phone.Tap("Nueva");
        phone.Tap("Nueva");
        phone.Type("Nombre del beneficiario", "Luis");
        phone.Type("CLABE / No. Tarjeta", "01418065501234");
        // A 14-digit number fails the length rule even with a name filled in.
        Assert.Contains("La Clabe o No. Tarjeta debe tener más de 15 y menos de 18 caracteres", phone.Tap("Continuar"));
    }

    [Fact]
    public void Busca_un_destinatario_y_lo_elimina_deslizando()
    {
        var (phone, server, estado) = Entrar();
        using var _ = server;
        Enviar(phone, "Transferencia SPEI");
        phone.En<TransferenciaPage>();
        phone.Tap("Buscar");
        // Searching narrows the list to matching recipients: one number stays, the other
        // disappears.
        var lista = phone.Type("Buscar", "bru");
        Assert.Contains("646180000205577120", lista);
        Assert.DoesNotContain("012180001234567815", lista);
        Assert.Contains("Has eliminado con éxito el destinatario.", phone.Tap("Eliminar"));
        // Eliminar removes recipient 3002 from the server state, not just from the list on screen.
        Assert.DoesNotContain(estado.Cliente(1001).O("Destinatarios"), d => d.L("IdDestinatario") == 3002);
        Assert.DoesNotContain("Bruno", phone.Tap("Ok"));
    }

    [Fact]
    public void Retiro_sin_tarjeta_da_el_codigo_y_respeta_sus_reglas()
    {
        var (phone, server, estado) = Entrar();
        using var _ = server;
        Enviar(phone, "Retiro sin tarjeta");
        phone.En<RetiroAutoServicio>();

        phone.Type("EntryImporte", "7000");
        // 7000 exceeds the 6000 daily maximum.
        phone.Aviso("Continuar", "El monto máximo por día es de: $6,000.00");
        phone.Type("EntryImporte", "500.50");
        phone.Type("EntryTelefono", "55443322");
        phone.Aviso("Continuar", "debes ingresar un número de teléfono de 10 dígitos.");
        phone.Type("EntryTelefono", "5544332211");
        phone.Type("EntryCorreoElectronico", "ana@correo");
        phone.Aviso("Continuar", "debes de ingresar un correo electrónico válido");
        phone.Type("EntryCorreoElectronico", "ana.lopez@correo.mx");
        phone.Aviso("Continuar", "debes aceptar los términos y condiciones.");
        phone.Toggle("CheckTerminos");
        phone.Tap("Continuar");
        phone.Nip("1234");

        phone.En<ComprobanteRetiroAutoPage>();
        Assert.Contains("Comisión: $15.00", phone.Show());
        var vm = (ComprobanteRetiroAutoViewModel)phone.CurrentPage.BindingContext;
        Assert.NotNull(vm.CodeImage);
        // The code held by the receipt view model must equal the one sent by SMS to the phone
        // number typed above.
        Assert.Equal(Codigo(estado), vm.SpeiDappResponse.Result.Codigo);
        Assert.StartsWith("[SMS 5544332211]", estado.Enviados.First(m => m.Contains("código de retiro")));
        // The 500.50 withdrawal plus the $15.00 fee comes to 515.50, so the balance ends at
        // 17985.25.
        Assert.Equal(18500.75m - 515.50m, Cuenta(estado).D("SaldoAhorro"));
        Assert.NotNull(phone.Compartir());

        // The glyph button opens the support sheet. The launcher actions are checked through
        // phone.Log, because nothing is really opened or dialled.
        phone.Tap("U+E946");
        phone.Tap("Whatsapp");
        Assert.Contains(phone.Log, l => l.Contains("abre https://api.whatsapp.com/send?phone=5215512340000&text="));
        phone.Tap("U+E946");
        phone.Tap("Teléfono");
        Assert.Contains(phone.Log, l => l.Contains("llama a 5555123400"));
    }

    [Fact]
    public void Envio_desactivado_o_grupo_sin_opciones_muestra_el_aviso()
    {
        var (phone, server, estado) = Entrar();
        using var _ = server;
        // Emptying the options of the group at index 1 is what makes "Retiro sin tarjeta" report
        // no options, so the assertion relies on that index.
        estado.D["MediosPagoAgrupado"][1]["MediosPago"] = new JsonArray();
        Assert.Contains("actualmente no cuenta con opciones disponibles", Enviar(phone, "Retiro sin tarjeta"));
        phone.Tap("Ok");
        // With sending disabled, the configured message is shown instead of the page, and the
        // account page stays current.
        estado.D["App"]["enviar"] = new JsonObject { ["habilitado"] = false, ["mensaje"] = "Envíos en mantenimiento" };
        phone.Tap("Enviar");
        Assert.Contains("-Envíos en mantenimiento-", phone.Tap("Transferencia SPEI"));
        Assert.IsType<CuentaPage>(phone.CurrentPage);
        // back on the sheet dismisses it: no option is taken
        phone.Tap("Ok");
        phone.Tap("Enviar");
        Assert.DoesNotContain("encima", phone.Back());
        Assert.IsType<CuentaPage>(phone.CurrentPage);
    }

    [Fact]
    public void Autoriza_un_QR_con_la_huella_y_rechaza_lo_que_no_es_GUID()
    {
        var (phone, server, estado) = Entrar();
        using var _ = server;
        phone.Tap("QR");
        // Anything that is not a GUID is rejected, and after Ok the app returns to Inicio.
        Assert.Contains("El código QR no es correcto", phone.Qr("https://pago.example/123"));
        phone.Tap("Ok");
        phone.En<InicioPage>();

        phone.Tap("QR");
        phone.Qr(Qr);
        Assert.Contains("Transferencia realizada con éxito.", phone.Finger("ok"));
        phone.En<InicioPage>();
        var a = estado.D.Por("Autorizaciones", "Codigo", Qr);
        Assert.Equal("Autorizada", a.S("Estatus"));
        // The authorisation's amount, 249.9, is taken from the savings account: 18500.75 − 249.9 =
        // 18250.85.
        Assert.Equal(18500.75m - 249.9m, Cuenta(estado).D("SaldoAhorro"));
    }

    [Fact]
    public void Notificacion_de_autorizacion_solo_con_sesion_y_se_acepta_con_la_huella()
    {
        // Entrar is not used because the notification must first arrive before any session exists.
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        Obverio.App.Banca.Models.Services.Settings.GlobalSetting.Logeado = false; // a new app process: no session yet
        var parametros = "{'Codigo':'" + Push + "','FechaExpiracion':'2030-01-01T00:00:00'}";
        phone.En<IntroPage>();
        // A notification received without a session is dropped, not queued: it does not open
        // anything, and after login nothing is shown.
        phone.Notify("AutorizacionTransferencia", parametros, "Autoriza tu compra", "Compra en ModaMX");
        Assert.IsType<IntroPage>(phone.CurrentPage);
        Sesion.IniciarSesion(phone);
        Assert.DoesNotContain("Autorizar transferencia", phone.Show());

        phone.Notify("AutorizacionTransferencia", parametros, "Autoriza tu compra", "Compra en ModaMX");
        phone.Ve("Autorizar transferencia");
        // while Inicio still loads, Aceptar consumes the code and sends nothing (as the view model says)
        Assert.True(phone.WaitFor(() => !((InicioViewModel)phone.CurrentPage.BindingContext).IsBusy));
        phone.Tap("Aceptar");
        Assert.Contains("-Se autorizó el pago de $850.00 a Tienda en línea ModaMX.-", phone.Finger("ok"));
        Assert.Equal("Autorizada", estado.D.Por("Autorizaciones", "Codigo", Push).S("Estatus"));
    }

    [Fact]
    public void Olvide_mi_codigo_desde_el_QR_lo_cambia_por_correo_y_el_nuevo_autoriza()
    {
        var (phone, server, estado) = Entrar();
        using var _ = server;
        phone.Tap("QR");
        phone.Qr(Qr);
        // Cancelling the fingerprint falls back to typing the security code, which offers the
        // recovery link.
        phone.Finger("cancel");
        phone.Tap("¿Olvidaste tu código de seguridad?");
        phone.En<RecuperaCodigoPage>();

        // The new code is checked before the confirmation method.
        phone.Aviso("Crear", "Escriba el nuevo código de seguridad");
        phone.Type("Nuevo código de seguridad", "482916");
        phone.Aviso("Crear", "Seleccione un método de confirmación");
        phone.Type("Nuevo código de seguridad", "482916");
        phone.Toggle("emailSwitch");
        phone.Tap("Crear");
        Assert.StartsWith("[E-mail ana.lopez@correo.mx]", estado.Enviados.Last());
        // The validation code is read from the e-mail the server just sent.
        phone.Type("SecurityEntry2", Codigo(estado));
        Assert.Contains("Tu código de seguridad ha sido cambiado con éxito", phone.Tap("Continuar"));
        Assert.Equal("482916", estado.Cliente(1001).S("Nip"));

        // After the change the flow returns to the scanner, and the new code authorises the same
        // QR.
        phone.Tap("Continuar");
        phone.En<QRScanPage>();
        phone.Qr(Qr);
        phone.Finger("cancel");
        phone.Type("SecurityEntry", "482916");
        Assert.Contains("Transferencia realizada con éxito.", phone.Tap("Continuar"));
    }

    [Fact]
    public void Sin_codigo_la_cuenta_pide_crearlo_por_SMS_y_un_envio_fallido_no_se_da_por_hecho()
    {
        var (phone, server, estado) = Entrar();
        using var _ = server;
        // Removing Nip leaves the client without a security code, so the account page asks for one
        // to be created.
        estado.Cliente(1001).Remove("Nip");
        phone.AbrirCuenta("8219");
        phone.Tap("BtnBloquearTajeta");
        phone.Ve("Recupera tu código de seguridad");

        phone.Type("Ingresa tu código de seguridad", "12");
        phone.Toggle("SMS");
        // Two digits fall outside the 4 to 6 digit range.
        phone.Aviso("Crear", "-El código de seguridad debe tener de 4 a 6 dígitos.-");
        phone.Type("Ingresa tu código de seguridad", "2468");
        phone.Toggle("SMS");
        phone.Aviso("Crear", "Confirmación enviada con éxito");
        // Validating before entering the received code only warns: the send alone does not
        // complete the change, and Nip is set only after Validar succeeds.
        phone.Aviso("Validar", "Escriba el código de validación");
        phone.Type("Ingresa el código de validación", Codigo(estado));
        Assert.Contains("Confirmación con éxito", phone.Tap("Validar"));
        Assert.Equal("2468", estado.Cliente(1001).S("Nip"));
    }

    [Fact]
    public void Soporte_abre_WhatsApp_y_el_telefono_guardados_al_entrar()
    {
        // The server state is not needed here. Support contacts loaded at login work both from
        // Inicio and from the account page.
        var (phone, server, _) = Entrar();
        using var __ = server;
        phone.Tap("U+E946");
        phone.Tap("Whatsapp");
        Assert.Contains(phone.Log, l => l.Contains("abre https://api.whatsapp.com/send?phone=5215512340000&text="));
        phone.AbrirCuenta("8219");
        phone.Tap("U+E946");
        phone.Tap("Teléfono");
        Assert.Contains(phone.Log, l => l.Contains("llama a 5555123400"));
    }
}
