/*
 * End-to-end tests of the access flows. Each test starts a phone and a fake server through
 * Telefono.Iniciar and drives the app by visible text and control names. The tuple gives the
 * phone, the server (disposed by using at the end of the test) and the server state, whose records
 * and sent messages the assertions read. The tests share the Telefono.Nombre collection, so they
 * never run in parallel. That matters because two of them change the static
 * SessionExpiredManager.TiempoInactividad and restore it in finally.
 */
using System.Text.RegularExpressions;
using Obverio.App.Banca.Host;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Tests.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.Views;
using static Server.J;

namespace Obverio.App.Banca.Tests.Jobs;

/// <summary>Start, sign in, password recovery, session expiry, sign out, OTP token, biometrics.</summary>
[Collection(Telefono.Nombre)]
public class AccesoTests
{
    /// <summary>
    /// Reads a stored preference on the UI thread; a missing key yields an empty string, so the
    /// later Equal("") checks on Token hold whether the token was blanked or removed.
    /// </summary>
    static string Pref(BancaPhone phone, string key) => phone.Ui(() => Microsoft.Maui.Storage.Preferences.Get(key, ""));

    [Fact]
    public void Intro_con_version_nueva_pide_actualizar_y_no_abre_Login()
    {
        var (phone, server, _) = Telefono.Iniciar();
        using var __ = server;
        phone.En<IntroPage>();
        Assert.Contains("Obtén préstamos y caja de ahorro", phone.Show());

        // An app version below the published one makes the sign-in tap show the update prompt
        // instead of the login page; the test then expects a store link in the log and the intro
        // page still current.
        phone.AppVersion = "0.9.0"; // the server publishes 1.0.0
        Assert.Contains("¡Actualización disponible!", phone.Tap("Inicia sesión"));
        phone.Tap("Actualizar");
        Assert.Contains(phone.Log, l => l.Contains("play.google.com/store/apps/details"));
        Assert.IsType<IntroPage>(phone.CurrentPage);
    }

    [Fact]
    public void Dispositivo_nuevo_pasa_por_el_codigo_SMS_y_recuerda_al_usuario()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        phone.En<IntroPage>();
        phone.Tap("Inicia sesión");
        phone.En<LoginPage>();
        // Turning this switch on is what makes the e-mail reappear prefilled, with the switch
        // shown as [x], after the sign-out at the end.
        phone.Toggle("Recordar mi usuario");
        phone.Type("EntryEmail", "ana.lopez@correo.mx");
        phone.Tap("Acceder");
        phone.Type("PasswordEntry", "Obverio2024");
        // The first sign-in from this phone gets the different-device notice, which leads to the
        // code step.
        Assert.Contains("dispositivo diferente", phone.Tap("Acceder"));

        phone.Tap("Enviar de nuevo el código."); // by SMS and by e-mail; she uses the e-mail's
        // Takes the last message sent to that e-mail address and keeps the four digits between "es
        // " and the period; a message containing "es 4821." yields 4821.
        var codigo = Regex.Match(estado.Enviados.Last(m => m.StartsWith("[E-mail ana.lopez@correo.mx]")), @"es (\d{4})\.").Groups[1].Value;
        phone.Type("SMSEntry", codigo);
        phone.Tap("Continuar");
        phone.En<InicioPage>();
        // Client 1001's record on the server must now hold the same device id that the app stored
        // in its preferences.
        Assert.Equal(Pref(phone, "DeviceId"), estado.Cliente(1001).S("Dispositivo"));
        Assert.True(GlobalSetting.Logeado); // MainActivity restarts the inactivity timer on touches only then

        phone.Tap("Perfil");
        phone.Tap("Cerrar Sesión");
        phone.Tap("Inicia sesión");
        phone.En<LoginPage>();
        var login = phone.Show();
        Assert.Contains("Ingresa tu Email: \"ana.lopez@correo.mx\"", login);
        Assert.Contains("[x]", login);
    }

    [Fact]
    public void Errores_de_acceso_y_bloqueo_por_intentos()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        // Validation alerts come in order: empty e-mail, malformed e-mail (no dot in the domain),
        // then empty password.
        Sesion.Entrar(phone, "");
        Assert.Contains("Debe ingresar un correo electrónico.", phone.Show());
        phone.Tap("Ok");
        phone.Type("EntryEmail", "bruno.diaz@correo");
        phone.Aviso("Acceder", "Debe ingresar un correo electrónico válido.");
        phone.Type("EntryEmail", "bruno.diaz@correo.mx");
        phone.Tap("Acceder");
        phone.Aviso("Acceder", "Debe ingresar una contraseña.");

        // After three wrong passwords, even the correct one is refused with the lockout message
        // and client 1002 is marked blocked on the server.
        for (var i = 0; i < 3; i++)
        {
            phone.Type("PasswordEntry", "Bruno2025");
            phone.Aviso("Acceder", "Usuario o contraseña incorrectos.");
        }
        phone.Type("PasswordEntry", "Bruno2024");
        Assert.Contains("-Tu usuario se bloqueó por exceder los intentos de acceso.", phone.Tap("Acceder"));
        Assert.True(estado.Cliente(1002).B("Bloqueado"));
        Assert.IsType<LoginPage>(phone.CurrentPage);
    }

    [Fact]
    public void Recupera_la_contrasena_por_correo_y_avisa_el_telefono_desconocido()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        Sesion.Entrar(phone, "bruno.diaz@correo.mx");
        Assert.Contains("Se ha enviado un correo para recuperar su contraseña", phone.Tap("¿Olvidaste tu contraseña?"));
        // The temporary password is the word between "temporal es" and the period, and it must now
        // be the stored password of client 1002.
        var temporal = Regex.Match(estado.Enviados.Last(), @"temporal es (\w+)\.").Groups[1].Value;
        Assert.StartsWith("[E-mail bruno.diaz@correo.mx]", estado.Enviados.Last());
        Assert.Equal(temporal, estado.Cliente(1002).S("Password"));

        phone.Tap("Ok");
        phone.Tap("Cancelar");
        // Switching to phone-number sign-in with a number that no client has makes recovery answer
        // with the not-found message.
        phone.Tap("Número de Teléfono");
        phone.Type("EntryTelefono", "5500000000");
        phone.Tap("Acceder");
        Assert.Contains("-No encontramos un usuario con ese número telefónico.-", phone.Tap("¿Olvidaste tu contraseña?"));
    }

    [Fact]
    public void Cada_toque_renueva_la_sesion_que_al_expirar_vuelve_con_la_huella()
    {
        var (phone, server, _) = Telefono.Iniciar();
        using var __ = server;
        try
        {
            // Uses a four-second timeout: four touches 1.5 s apart span 6 s, longer than the
            // timeout, so the page still being Inicio proves that each touch restarted the
            // countdown.
            SessionExpiredManager.TiempoInactividad = TimeSpan.FromSeconds(4);
            Sesion.IniciarSesion(phone);
            for (var i = 0; i < 4; i++) { Thread.Sleep(1500); phone.Touch(); }
            Assert.IsType<InicioPage>(phone.CurrentPage);

            // With no further touches, the session expires within the 15-second wait and returns
            // to the intro page; with biometrics left on, dismissing the notice offers the
            // fingerprint, and an accepted finger signs back in.
            Assert.True(phone.WaitFor(() => phone.Show().Contains("La sesión expiró por inactividad."), 15000), phone.Show());
            Assert.IsType<IntroPage>(phone.CurrentPage);
            Assert.Contains("lector de huella", phone.Tap("Ok"));
            phone.Finger("ok");
            phone.En<InicioPage>();
        }
        finally { SessionExpiredManager.TiempoInactividad = TimeSpan.FromMinutes(5); }
    }

    [Fact]
    public void Otro_dispositivo_en_la_cuenta_regresa_a_iniciar_sesion()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        Sesion.IniciarSesion(phone);
        // After the server's device id changes, the next request from this phone (opening the
        // profile) gets the sign-in-again alert and clears the stored token.
        estado.Cliente(1001)["Dispositivo"] = "disp-ana-0002"; // she bound another phone

        phone.Tap("Perfil");
        phone.Aviso("Inicio", "Por favor, vuelve a iniciar sesión");
        phone.En<IntroPage>();
        Assert.Equal("", Pref(phone, "Token"));
    }

    [Fact]
    public void Cerrar_sesion_borra_el_token_y_vuelve_al_inicio()
    {
        var (phone, server, _) = Telefono.Iniciar();
        using var __ = server;
        Sesion.IniciarSesion(phone);
        var perfil = phone.Tap("Perfil");
        Assert.Contains("Ana Sofía López Hernández", perfil);
        Assert.Contains("+52 5512345678", perfil);

        phone.Tap("Cerrar Sesión");
        phone.En<IntroPage>();
        Assert.Equal("", Pref(phone, "Token"));
        Assert.False(GlobalSetting.Logeado);
    }

    [Fact]
    public void Token_OTP_muestra_el_codigo_de_la_sesion_y_cuenta_atras()
    {
        var (phone, server, estado) = Telefono.Iniciar();
        using var _ = server;
        Sesion.IniciarSesion(phone);
        phone.Tap("Perfil");
        phone.Tap("Token OTP");
        // Joins the single digits shown in the entries Root.Char0 to Root.Char5 in screen order;
        // entries showing 1, 2, 3, 4, 5 and 6 give "123456".
        string Codigo() => string.Concat(Regex.Matches(phone.Show(), @"entrada: ""(\d)""  #Root\.Char\d").Select(m => m.Groups[1].Value));
        Assert.True(phone.WaitFor(() => Codigo().Length == 6), phone.Show());

        var sesion = estado.Sesiones[Pref(phone, "Token")];
        // The code must equal the server's OTP for this session at the current time step or the
        // step before, in case the step changed between display and check.
        Assert.Contains(Codigo(), new[] { global::Server.Estado.Otp(sesion, global::Server.Estado.Paso()), global::Server.Estado.Otp(sesion, global::Server.Estado.Paso() - 1) });
        // At some point within the wait, the countdown must show a value from 20 to 29 seconds.
        Assert.True(phone.WaitFor(() => Regex.IsMatch(phone.Show(), @"\b2\d Segundos")), phone.Show());
        // Salir must close the token screen; carriage returns are stripped so the title-and-text
        // check works with either line ending.
        Assert.DoesNotContain("Token OTP\nEl token", phone.Tap("Salir").Replace("\r", ""));
    }

    [Fact]
    public void Biometria_desactivada_no_ofrece_la_huella_al_expirar()
    {
        var (phone, server, _) = Telefono.Iniciar();
        using var __ = server;
        try
        {
            Sesion.IniciarSesion(phone);
            phone.Tap("Perfil");
            phone.Tap("Autenticación Biométrica");
            // Turning the switch off shows Desactivada and stores the preference as the string
            // False.
            Assert.Contains("Desactivada", phone.Toggle("SwitchAutenticacion"));
            Assert.Equal("False", Pref(phone, "AutenticacionBiometrica"));

            // With a one-second timeout, a single touch restarts the countdown and expiry follows;
            // with biometrics off, dismissing the notice must not offer the fingerprint.
            SessionExpiredManager.TiempoInactividad = TimeSpan.FromSeconds(1);
            phone.Touch();
            Assert.True(phone.WaitFor(() => phone.Show().Contains("La sesión expiró por inactividad."), 15000), phone.Show());
            Assert.DoesNotContain("lector de huella", phone.Tap("Ok"));
            Assert.IsType<IntroPage>(phone.CurrentPage);
        }
        finally { SessionExpiredManager.TiempoInactividad = TimeSpan.FromMinutes(5); }
    }
}
