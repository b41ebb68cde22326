using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.Enrolamiento;
using Obverio.App.Banca.Views.Views.Enrolamiento;
using Estado = Server.Estado;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Enrolment of a new customer (wallet card, e-mail and phone, identity document, selfie, personal data,
/// password and signature, membership and folio).</summary>
[Collection(Telefono.Nombre)]
public class EnrolamientoTests
{
    sealed class Nuevo : IDisposable
    {
        public readonly BancaPhone Phone;
        public readonly Estado Estado;
        readonly IDisposable server;

        public Nuevo()
        {
            (Phone, server, Estado) = Telefono.Iniciar();
            Phone.En<IntroPage>();
        }

        public void Dispose() => server.Dispose();

        public JsonObject Cliente(string campo, string valor)
        {
            lock (Estado.Candado) return Estado.D.O("Clientes").Single(c => c.S(campo) == valor);
        }

        /// <summary>The last code the server sent by SMS to this phone, once it has sent <paramref name="n"/> of them.</summary>
        public string Sms(string tel, int n = 1)
        {
            string[] Enviados() { lock (Estado.Candado) return Estado.Enviados.Where(m => m.StartsWith($"[SMS {tel}]")).ToArray(); }
            Assert.True(Phone.WaitFor(() => Enviados().Length >= n), Phone.Show());
            return Regex.Match(Enviados()[^1], @"es (\d{4})\.").Groups[1].Value;
        }

        /// <summary>Types a 4-digit code into the code boxes of the SMS panel.</summary>
        public void Codigo(string codigo)
        {
            for (var i = 0; i < 4; i++) Phone.Type("Char" + (i + 1), codigo[i].ToString());
        }

        /// <summary>The camera sees <paramref name="foto"/> and the user presses the shutter.</summary>
        public void Captura(string foto, Func<bool> luego)
        {
            Phone.Photo(foto);
            Phone.Tap("Disparador");
            Assert.True(Phone.WaitFor(luego), Phone.Show());
        }

        public byte[] Documento(long id, int tipo) { lock (Estado.Candado) return Estado.Documentos.GetValueOrDefault($"{id}:{tipo}"); }
    }

    [Fact]
    public void Monedero_de_la_tarjeta_a_la_firma_continua_lo_pendiente_y_entra()
    {
        using var t = new Nuevo();
        var (p, cara) = (t.Phone, Sesion.Foto("arriba"));
        p.Tap("Regístrate");
        p.Tap("Ya cuento con un monedero");
        p.En<RegistroMonederoPage>();
        p.Tap("Continuar");
        p.Aviso("El Número de monedero es requerido");

        // card, activation code, phone, e-mail → SMS code (a wrong one first) → TipoIDPage
        p.Type("EntryWallet", "5315129999000017");
        p.Type("EntryCodeVerify", "ACT123");
        p.Type("Ingresa tu teléfono", "5522221111");
        p.Type("EntryEmail", "luis.pardo@correo.mx");
        p.Tap("Continuar");
        p.Ve("Validación con SMS");
        t.Codigo("000" + (t.Sms("5522221111") == "0000" ? "1" : "0"));
        p.Tap("Continuar");
        p.Aviso("-El código es incorrecto o ha expirado.-");
        t.Codigo(t.Sms("5522221111"));
        p.Tap("Continuar");
        p.En<TipoIDPage>();
        var c = t.Cliente("Monedero", "5315129999000017");
        var id = c.L("IdCliente");
        Assert.Equal(1, c.L("PantallaOb"));

        // an enrolment left at screen 1 continues where it stopped ("La tarjeta ya ha sido asignada a otro usuario.")
        p.Back();
        p.En<RegistroMonederoPage>();
        p.Tap("Continuar");
        p.Ve("Enviar de nuevo el código");
        p.Type("ValidationCodeEntry", t.Sms("5522221111", 2));
        p.Tap("Aceptar");
        p.En<TipoIDPage>();

        // INE front and back → OCR fills the personal data → SelfiePage
        p.Tap("Continuar");
        p.En<IneCameraPage>();
        t.Captura(cara, () => p.Show().Contains("Reverso de la ID"));
        t.Captura(Sesion.Foto("izquierda"), () => p.CurrentPage is SelfiePage);
        Assert.Equal(File.ReadAllBytes(cara), t.Documento(id, 1));
        Assert.NotNull(t.Documento(id, 2));

        // the face challenges match the ID photo; the three selfies are uploaded → DatosPersonalesPage
        p.Tap("Continuar");
        p.Retos(cara);
        p.En<DatosPersonalesPage>();
        p.Ve("Similitud facial: \"100%\"");
        Assert.All(new[] { 3, 4, 5 }, tipo => Assert.NotNull(t.Documento(id, tipo)));
        Assert.Equal(3, c.L("PantallaOb"));

        // the postal code fills the town and neighbourhoods; activity search; address → ContrasenaPage
        p.Ve("(opciones: México |");
        p.Type("EntryCodigoPostal", "03100");
        p.Ve("Benito Juárez");
        p.Type("EntryNoExterior", "12");
        p.Tap("MainBorder");
        p.Ve("Agricultura");
        p.Type("Buscar", "comercio");
        p.Ve("ropa y calzado");
        p.Tap("ropa y calzado");
        p.Pick("_picker", "Del Valle Norte");
        p.Tap("Continuar");
        p.En<ContrasenaPage>();
        Assert.Equal("Del Valle Norte", c["Direccion"].S("Colonia"));
        Assert.Equal("Comercio al por menor de ropa y calzado", c.S("OcupacionActividad"));

        // password, terms and contract, signature → BienvenidoPage; then the new customer signs in
        p.Tap("Continuar");
        p.Aviso("Es necesario ingresar la contraseña");
        p.Type("Ingresa tu contraseña", "Luis2025");
        p.Type("Confirma tu contraseña", "Luis2026");
        p.Tap("Continuar");
        p.Aviso("La contraseña y su confirmación no coinciden");
        p.Type("Confirma tu contraseña", "Luis2025");
        p.Tap("Continuar");
        p.Aviso("Para continuar, es necesario que aceptes los términos y condiciones.");
        p.Tap("Acepto los términos y condiciones");
        p.Ve("cuida tu contraseña");
        p.Tap("Cerrar");
        p.Toggle("Acepto los términos y condiciones");
        p.Toggle("Acepto el contrato de los servicios financieros");
        p.Tap("Continuar");
        p.Tap("Firmar");
        p.Aviso("Para continuar, es necesario que firmes en el recuadro.");
        p.Run("firma");
        p.Tap("Firmar");
        p.En<BienvenidoPage>();
        Assert.Equal(1, c.L("OnboardingCompleto"));
        Assert.NotNull(t.Documento(id, 6));
        Assert.Equal("5315129999000017", c["Cuentas"]![0].S("NoCuenta"));

        p.Tap("Inicia sesión");
        Sesion.Entrar(p, "luis.pardo@correo.mx", "Luis2025");
        p.Ve("**** 0017");
    }

    [Fact]
    public void Correo_y_telefono_documento_ilegible_pasaporte_rostro_distinto_y_forma_migratoria()
    {
        using var t = new Nuevo();
        var (p, cara, otra) = (t.Phone, Sesion.Foto("arriba"), Sesion.Foto("izquierda"));
        // The e-mail and phone registration has no entry in the app: its page is reachable by its route only
        p.Run("ruta RegistroEmailTelefonoPage");
        p.En<RegistroEmailTelefonoPage>();
        p.Type("Ingresa tu teléfono", "5533332222");
        p.Type("EntryEmail", "eva.soto@correo.mx");
        p.Tap("Continuar");
        p.Ve("Validación con SMS");
        t.Codigo(t.Sms("5533332222"));
        p.Tap("Continuar");
        p.En<TipoIDPage>();
        var id = t.Cliente("Email", "eva.soto@correo.mx").L("IdCliente");

        // an unreadable document, then the passport (its photo is uploaded)
        p.Tap("Continuar");
        t.Captura(Sesion.Foto("oscura"), () => p.Show().Contains("se tomaron de manera errónea los datos"));
        p.Tap("Ok");
        p.Tap("Pasaporte");
        p.Tap("Continuar");
        p.En<PasaporteCameraPage>();
        t.Captura(cara, () => p.CurrentPage is SelfiePage);
        Assert.Equal(File.ReadAllBytes(cara), t.Documento(id, 1));

        // a face that does not match the document goes back, nothing is uploaded
        p.Tap("Continuar");
        p.Retos(otra);
        p.Aviso("Tu rostro no coincide con la foto de tu identificación");
        p.En<TipoIDPage>();
        Assert.Null(t.Documento(id, 3));

        // the migration form uploads its photo too; its OCR gives the personal data and the country of residence
        p.Tap("Forma Migratoria");
        p.Tap("Continuar");
        p.En<FormaMigratoriaCameraPage>();
        t.Captura(otra, () => p.CurrentPage is SelfiePage);
        Assert.Equal(File.ReadAllBytes(otra), t.Documento(id, 1));
        p.Tap("Continuar");
        p.Retos(otra);
        p.En<DatosPersonalesPage>();
        JsonObject ocr;
        List<JsonObject> paises;
        lock (t.Estado.Candado) (ocr, paises) = (t.Estado.Identidad(File.ReadAllBytes(otra)), t.Estado.D.O("Paises").Skip(1).ToList());
        foreach (var (etiqueta, campo) in new[] { ("nombre", "Nombre"), ("apellido paterno", "ApellidoPaterno"), ("apellido materno", "ApellidoMaterno"), ("CURP", "Curp") })
            p.Ve($"Ingresa tu {etiqueta}: \"{ocr.S(campo)}\"");
        p.Ve($"Ingresa tu País de residencia: \"{paises[ocr.S("Numero")[0] % paises.Count].S("nombre_es")}\"");
    }

    [Fact]
    public void Membresia_y_folio_formulario_prellenado_codigo_SMS_y_registro()
    {
        using var t = new Nuevo();
        var p = t.Phone;
        p.Tap("Regístrate");
        p.Tap("Ya cuento con una membresía");
        p.En<RegistroMembresiaPage>();
        p.Tap("Validar");
        p.Aviso("Debes de ingresar tu número de membresia");
        p.Type("EntryNumber", "MEM-0001");
        p.Type("EntryFolio", "FOL-7781");
        p.Tap("Validar");
        p.En<FormularioMembresiaPage>();
        p.Ve("Ingresa tu nombre: \"Carmen\"");
        p.Ve("Ingresa tu teléfono: \"5523456789\"");

        p.Type("Ingresa tu contraseña", "Carmen2025");
        p.Type("Confirma tu contraseña", "Carmen2026");
        p.Tap("Siguiente");
        p.Aviso("Las contraseñas no coinciden");
        p.Type("Confirma tu contraseña", "Carmen2025");
        p.Tap("Siguiente");
        p.Aviso("La Fecha de vencimiento es requerida");
        p.Type("Entrydate", "12/2028");
        p.Tap("Siguiente");
        p.Ve("cuida tu contraseña");
        p.Tap("Aceptar");
        p.Aviso("Debes de aceptar los términos y conciones para continuar.");
        p.Toggle("Aceptar los términos y condiciones");
        p.Tap("Aceptar");
        p.Ve("Validación con SMS");
        var c = t.Cliente("Invitacion", "FOL-7781");
        Assert.Equal(0, c.L("OnboardingCompleto"));
        t.Codigo(t.Sms("5523456789"));
        p.Tap("Continuar");
        p.En<BienvenidoPage>();
        Assert.Equal(1, c.L("OnboardingCompleto"));
        Assert.Equal("Carmen2025", c.S("Password"));
        Assert.Equal("Vega", c.S("ApellidoPaterno"));
    }
}
