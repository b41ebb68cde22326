using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.Views.Controls;
using Obverio.App.Banca.Views.Views.Prestamo;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Issue 14: my loans (J35) and applying for a payroll loan (J36), as Ana.</summary>
[Collection(Telefono.Nombre)]
public class Issue14Tests
{
    const string Documento = "\uE93B";

    /// <summary>Inicio "Solicitar préstamo": the agreements are on screen.</summary>
    static void Prestamos(BancaPhone phone)
    {
        phone.Tap("Solicitar préstamo");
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
        phone.Tap("#1 Si");
        phone.Tap("#2 No");
        phone.Tap("#3 Si");
    }

    static void MisPrestamos(BancaPhone phone)
    {
        phone.Tap("Préstamo");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is MisPrestamosPage && phone.Show().Contains("Ver Detalle")), phone.Show());
    }

    [Fact]
    public void J35_MisPrestamos_separa_activos_pendientes_e_historial_con_su_estatus_y_abre_el_detalle()
    {
        var (phone, server) = Telefono.Iniciar();
        using var _ = server;
        var cancelado = Telefono.Estado(server).Cliente(1001).Por("Creditos", "IdCredito", 5000);
        cancelado["Estatus"] = -4;
        cancelado.Remove("EstatusString"); // the label then comes from the app's status table
        Sesion.IniciarSesion(phone);
        MisPrestamos(phone);
        var activos = phone.Show();
        Assert.Contains("$6,000.00", activos);
        Assert.DoesNotContain("$3,000.00", activos);
        Assert.Contains("No existen préstamos para mostrar.", phone.Tap("Pendiente"));
        var historial = phone.Tap("Historial");
        Assert.Contains("Cancelado", historial);
        Assert.Contains("$3,000.00", historial);

        phone.Tap("Ver Detalle");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is DetallePrestamoPage), phone.Show());
        Assert.Contains("CR-5000", phone.Show());
    }

    [Fact]
    public void J36_Solicita_prestamo_de_nomina_a_una_CLABE_nueva_y_queda_pendiente()
    {
        var (phone, server) = Telefono.Iniciar();
        using var _ = server;
        var ana = Telefono.Estado(server).Cliente(1001);
        Sesion.IniciarSesion(phone);
        Prestamos(phone);
        phone.Pick("borderlessPickerPromocion", "6 quincenas");
        for (var i = 0; i < 4; i++) phone.Tap("+");
        Assert.True(phone.WaitFor(() => phone.Show().Contains("$1,953.60")), phone.Show()); // $2,000 less the opening fee

        phone.Tap("Solicitar");
        phone.Tap("Agregar CLABE");
        phone.Type("Ingresa la CLABE", "072580007654321097");
        phone.Type("Ingresa el alias", "Nómina Banorte");
        phone.Tap("Agregar");
        Assert.True(phone.WaitFor(() => phone.Show().Contains("Nómina Banorte")), phone.Show());
        Resumen(phone, "Nómina Banorte");

        phone.Tap(Documento); // the contract
        Assert.True(phone.WaitFor(() => phone.CurrentPage is WebViewPage), phone.Show());
        Assert.Contains("nomina-contrato.pdf", phone.Show());
        phone.Back();
        Assert.True(phone.WaitFor(() => phone.CurrentPage is ResumenTransaccionPage), phone.Show());

        Responder(phone);
        phone.Toggle("Acepto los términos y condiciones");
        phone.Toggle("Acepto el contrato");
        phone.Tap("Confirmar");
        phone.Type("Ingresa tu código de seguridad", "1234");
        Assert.Contains("por $2,000.00 fue registrada y está pendiente por aprobar.-", phone.Tap("Continuar"));
        Assert.True(phone.WaitFor(() => phone.CurrentPage is InicioPage), phone.Show());
        var credito = ana.O("Creditos").Last();
        Assert.Equal(("072580007654321097", -1L), (credito.S("Clabe"), credito.L("Estatus")));
        Assert.Equal(new[] { true, false, true }, credito.A("Respuestas").Select(r => (bool)r!["Respuesta"]!));

        phone.Tap("Ok");
        MisPrestamos(phone);
        Assert.Contains("Pendiente por Aprobar", phone.Tap("Pendiente"));
    }

    [Fact]
    public void J36_Con_aval_valida_cada_aval_y_solo_con_el_NIP_correcto_solicita()
    {
        var (phone, server) = Telefono.Iniciar();
        using var _ = server;
        var ana = Telefono.Estado(server).Cliente(1001);
        Sesion.IniciarSesion(phone);
        Prestamos(phone);
        phone.Pick("borderlessPickerNombreConvenio", "Préstamo con aval"); // its one term is taken
        for (var i = 0; i < 5; i++) phone.Tap("+");
        phone.Tap("Solicitar");
        Resumen(phone, "Cuenta Banamex");
        Responder(phone);
        phone.Toggle("Acepto los términos y condiciones");
        phone.Toggle("Acepto el contrato");
        phone.Tap("Confirmar");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is AvalesPage), phone.Show());

        Assert.Contains("Debes de agregar todos los avales para continuar", phone.Tap("Validar"));
        phone.Tap("Ok");
        phone.Type("No. Empleado", "ana.lopez@correo.mx");
        Assert.Contains("-No puedes ser tu propio aval.-", phone.Tap("Validar"));
        phone.Tap("Ok");
        phone.Type("No. Empleado", "5598765432");
        Assert.Contains("Los avales fueron aprobados", phone.Tap("Validar"));
        phone.Tap("Ok");
        phone.Type("Ingresa tu código de seguridad", "9999");
        Assert.Contains("-El código de seguridad es incorrecto.-", phone.Tap("Continuar"));
        Assert.Equal(2, ana.O("Creditos").Count());
        phone.Tap("Ok");
        phone.Type("Ingresa tu código de seguridad", "1234");
        Assert.Contains("por $5,000.00 fue registrada", phone.Tap("Continuar"));
        Assert.True(phone.WaitFor(() => phone.CurrentPage is InicioPage), phone.Show());
        Assert.Equal(1002L, (long)ana.O("Creditos").Last().A("Avales").Single()!);
    }

    [Fact]
    public void J36_Plazo_CLABE_preguntas_y_terminos_se_exigen_y_sin_convenios_vuelve_a_Inicio()
    {
        var (phone, server) = Telefono.Iniciar();
        using var _ = server;
        var estado = Telefono.Estado(server);
        Sesion.IniciarSesion(phone);
        Prestamos(phone);
        Assert.Contains("Seleccione el plazo del préstamo", phone.Tap("Solicitar"));
        phone.Tap("Ok");
        phone.Pick("borderlessPickerPromocion", "6 quincenas");
        phone.Tap("Solicitar");
        phone.Tap("Agregar CLABE");
        phone.Type("Ingresa la CLABE", "0725800076543");
        Assert.Contains("La CLABE debe de tener 18 caracteres para continuar", phone.Tap("Agregar"));
        phone.Tap("Ok");
        phone.Type("Ingresa la CLABE", "072580007654321098");
        Assert.Contains("Escriba el Alias para continuar", phone.Tap("Agregar"));
        phone.Tap("Ok");
        phone.Type("Ingresa el alias", "Banorte");
        Assert.Contains("-La CLABE no es válida.-", phone.Tap("Agregar"));
        phone.Tap("Ok");
        Assert.Single(estado.Cliente(1001).O("Clabes"));

        Resumen(phone, "Cuenta Banamex");
        Assert.Contains("Debes de responder todas las preguntas para continuar", phone.Tap("Confirmar"));
        phone.Tap("Ok");
        Responder(phone);
        Assert.Contains("Debes de aceptar los términos y condiciones para continuar", phone.Tap("Confirmar"));
        phone.Tap("Ok");
        phone.Toggle("Acepto los términos y condiciones");
        Assert.Contains("Debes de aceptar el contrato para continuar", phone.Tap("Confirmar"));
        phone.Tap("Ok");
        phone.Tap("Cancelar");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is InicioPage), phone.Show());

        foreach (var c in estado.D["Convenios"]!.AsArray()) c!["IdEmpresa"] = 99;
        phone.Tap("Solicitar préstamo");
        Assert.True(phone.WaitFor(() => phone.Show().Contains("No se encontraron convenios disponibles.")), phone.Show());
        phone.Tap("Ok");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is InicioPage), phone.Show());
    }
}
