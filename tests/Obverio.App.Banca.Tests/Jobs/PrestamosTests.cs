/*
 * Drives the loan flows end to end for client 1001 on a simulated phone against a test server. It
 * covers listing loans by tab, applying for a payroll loan to a new CLABE, applying with a
 * guarantor, and the validations along the way. Each test starts its own phone, server and state,
 * logs in, then checks both the screen text and what the server state holds afterwards. The shared
 * static steps must run in flow order: the agreements page first, then the summary for a chosen
 * CLABE, then answering and confirming there.
 */
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.Views.Controls;
using Obverio.App.Banca.Views.Views.Prestamo;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>My loans and applying for a payroll loan, as Ana.</summary>
[Collection(Telefono.Nombre)]
public class PrestamosTests
{
    /// <summary>
    /// Tap target that opens the contract from the summary page; it is matched against the text
    /// shown on screen.
    /// </summary>
    const string Documento = "\uE93B";

    /// <summary>Inicio "Solicitar préstamo": the agreements are on screen.</summary>
    static void Prestamos(BancaPhone phone)
    {
        phone.Tap("Solicitar préstamo");
        // Waits on both the page type and its content, because the page can be current before the
        // agreements load; on timeout the assert message is the current screen text.
        Assert.True(phone.WaitFor(() => phone.CurrentPage is PrestamosPage && phone.Show().Contains("Préstamo de nómina")), phone.Show());
    }

    /// <summary>The CLABE sheet: the summary page with its questions.</summary>
    static void Resumen(BancaPhone phone, string clabe)
    {
        phone.Tap(clabe);
        Assert.True(phone.WaitFor(() => phone.CurrentPage is ResumenTransaccionPage && phone.Show().Contains("¿Actúas a nombre propio?")), phone.Show());
    }

    static void Responder(BancaPhone phone)
    {
        // These answers are what the pending-loan test later reads back from the stored request as
        // true, false, true.
        phone.Tap("#1 Si");
        phone.Tap("#2 No");
        phone.Tap("#3 Si");
    }

    /// <summary>Answers the questions, accepts the terms and the contract and confirms.</summary>
    static void Aceptar(BancaPhone phone)
    {
        // The order matters to the validation test: with the questions unanswered, the terms off
        // or the contract off, Confirmar each time gives its own warning instead of going through.
        Responder(phone);
        phone.Toggle("Acepto los términos y condiciones");
        phone.Toggle("Acepto el contrato");
        phone.Tap("Confirmar");
    }

    static void MisPrestamos(BancaPhone phone)
    {
        phone.Tap("Préstamo");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is MisPrestamosPage && phone.Show().Contains("Ver Detalle")), phone.Show());
    }

    [Fact]
    public void MisPrestamos_separa_activos_pendientes_e_historial_con_su_estatus_y_abre_el_detalle()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        // The collection runs these tests one at a time, and disposing the server at the end frees
        // it for the next test.
        using var _ = server;
        var cancelado = estado.Cliente(1001).Por("Creditos", "IdCredito", 5000);
        // Status -4 moves loan 5000 out of the active tab and into Historial, where it shows as
        // Cancelado for $3,000.00.
        cancelado["Estatus"] = -4;
        cancelado.Remove("EstatusString"); // the label then comes from the app's status table
        Sesion.IniciarSesion(phone);
        MisPrestamos(phone);
        var activos = phone.Show();
        Assert.Contains("$6,000.00", activos);
        Assert.Contains("No. CR-5001", activos); // each card shows its loan's number
        // The cancelled loan's amount must not appear among the active loans.
        Assert.DoesNotContain("$3,000.00", activos);
        Assert.Contains("No existen préstamos para mostrar.", phone.Tap("Pendiente"));
        var historial = phone.Tap("Historial");
        Assert.Contains("Cancelado", historial);
        Assert.Contains("$3,000.00", historial);
        Assert.Contains("No. CR-5000", historial);

        // On the Historial tab, Ver Detalle opens the cancelled loan, CR-5000.
        phone.Tap("Ver Detalle");
        phone.En<DetallePrestamoPage>();
        Assert.Contains("CR-5000", phone.Show());
    }

    [Fact]
    public void Solicita_prestamo_de_nomina_a_una_CLABE_nueva_y_queda_pendiente()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        var ana = estado.Cliente(1001);
        Sesion.IniciarSesion(phone);
        Prestamos(phone);
        // A term has to be picked before Solicitar; without one it only warns, as the last test
        // shows.
        phone.Pick("borderlessPickerPromocion", "6 quincenas");
        for (var i = 0; i < 4; i++) phone.Tap("+");
        // $2,000.00 less $1,953.60 means $46.40 is deducted from the displayed amount.
        phone.Ve("$1,953.60"); // $2,000 less the opening fee

        phone.Tap("Solicitar");
        phone.Tap("Agregar CLABE");
        phone.Type("Ingresa la CLABE", "072580007654321097");
        phone.Type("Ingresa el alias", "Nómina Banorte");
        phone.Tap("Agregar");
        phone.Ve("Nómina Banorte");
        Resumen(phone, "Nómina Banorte");

        phone.Tap(Documento); // the contract
        phone.En<WebViewPage>();
        Assert.Contains("nomina-contrato.pdf", phone.Show());
        // Back has to return to the same summary, because the acceptance steps continue there.
        phone.Back();
        phone.En<ResumenTransaccionPage>();

        Aceptar(phone);
        // NIP 1234 is the accepted one, and the confirmation names the gross $2,000.00, not the
        // net amount.
        Assert.Contains("por $2,000.00 fue registrada y está pendiente por aprobar.-", phone.Nip("1234"));
        phone.En<InicioPage>();
        var credito = ana.O("Creditos").Last();
        // -1 is the pending status that the Pendiente tab later shows as Pendiente por Aprobar.
        Assert.Equal(("072580007654321097", -1L), (credito.S("Clabe"), credito.L("Estatus")));
        Assert.Equal(new[] { true, false, true }, credito.A("Respuestas").Select(r => (bool)r!["Respuesta"]!));

        phone.Tap("Ok");
        MisPrestamos(phone);
        Assert.Contains("Pendiente por Aprobar", phone.Tap("Pendiente"));
    }

    [Fact]
    public void Con_aval_valida_cada_aval_y_solo_con_el_NIP_correcto_solicita()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        var ana = estado.Cliente(1001);
        Sesion.IniciarSesion(phone);
        Prestamos(phone);
        phone.Pick("borderlessPickerNombreConvenio", "Préstamo con aval"); // its one term is taken
        for (var i = 0; i < 5; i++) phone.Tap("+");
        phone.Tap("Solicitar");
        Resumen(phone, "Cuenta Banamex");
        Aceptar(phone);
        // For a guarantor agreement, confirming leads to the guarantors page before the NIP is
        // asked.
        phone.En<AvalesPage>();

        // The checks come in order: no guarantor entered, the client as their own guarantor, then
        // a different employee who is accepted.
        phone.Aviso("Validar", "Debes de agregar todos los avales para continuar");
        phone.Type("No. Empleado", "ana.lopez@correo.mx");
        phone.Aviso("Validar", "-No puedes ser tu propio aval.-");
        phone.Type("No. Empleado", "5598765432");
        phone.Aviso("Validar", "Los avales fueron aprobados");
        Assert.Contains("-El código de seguridad es incorrecto.-", phone.Nip("9999"));
        // Still two credits: a wrong NIP registers nothing, and Ok lets the NIP be entered again.
        Assert.Equal(2, ana.O("Creditos").Count());
        phone.Tap("Ok");
        Assert.Contains("por $5,000.00 fue registrada", phone.Nip("1234"));
        phone.En<InicioPage>();
        // The accepted guarantor is stored as client id 1002, not as the employee number that was
        // typed.
        Assert.Equal(1002L, (long)ana.O("Creditos").Last().A("Avales").Single()!);
    }

    [Fact]
    public void Plazo_CLABE_preguntas_y_terminos_se_exigen_y_sin_convenios_vuelve_a_Inicio()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        Sesion.IniciarSesion(phone);
        Prestamos(phone);
        phone.Aviso("Solicitar", "Seleccione el plazo del préstamo");
        phone.Pick("borderlessPickerPromocion", "6 quincenas");
        phone.Tap("Solicitar");
        phone.Tap("Agregar CLABE");
        // 13 digits fail the length check; 18 digits with no alias fail the alias check; an
        // 18-digit value with an alias is then rejected as invalid.
        phone.Type("Ingresa la CLABE", "0725800076543");
        phone.Aviso("Agregar", "La CLABE debe de tener 18 caracteres para continuar");
        phone.Type("Ingresa la CLABE", "072580007654321098");
        phone.Aviso("Agregar", "Escriba el Alias para continuar");
        phone.Type("Ingresa el alias", "Banorte");
        phone.Aviso("Agregar", "-La CLABE no es válida.-");
        // Only the client's existing CLABE remains, so the rejected one was never stored.
        Assert.Single(estado.Cliente(1001).O("Clabes"));

        Resumen(phone, "Cuenta Banamex");
        phone.Aviso("Confirmar", "Debes de responder todas las preguntas para continuar");
        Responder(phone);
        phone.Aviso("Confirmar", "Debes de aceptar los términos y condiciones para continuar");
        phone.Toggle("Acepto los términos y condiciones");
        phone.Aviso("Confirmar", "Debes de aceptar el contrato para continuar");
        // Cancelar on the summary goes back to Inicio without registering anything.
        phone.Tap("Cancelar");
        phone.En<InicioPage>();

        // Pointing every agreement at company 99 leaves none for this client, so the app warns and
        // stays on Inicio.
        foreach (var c in estado.D["Convenios"]!.AsArray()) c!["IdEmpresa"] = 99;
        phone.Tap("Solicitar préstamo");
        phone.Aviso("No se encontraron convenios disponibles.");
        phone.En<InicioPage>();
    }
}
