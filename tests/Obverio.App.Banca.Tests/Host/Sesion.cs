using Obverio.App.Banca.Host;
using Obverio.App.Banca.Views;

namespace Obverio.App.Banca.Tests.Host;

/// <summary>Signs a customer in through the UI, from the Intro page to Inicio, on the customer's own (known) device.</summary>
public static class Sesion
{
    public static void IniciarSesion(BancaPhone phone, string usuario = "ana.lopez@correo.mx", string password = "Obverio2024")
    {
        // the phone is the customer's own: the device id the bank has on record (else the SMS step comes)
        phone.Ui(() => Microsoft.Maui.Storage.Preferences.Set("DeviceId", usuario.Contains("bruno") || usuario.Contains("5598765432") ? "disp-bruno-0001" : "disp-ana-0001"));
        Assert.True(phone.WaitFor(() => phone.CurrentPage is IntroPage), phone.Show());
        phone.Tap("Inicia sesión");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is LoginPage), phone.Show());
        if (!usuario.Contains('@')) phone.Tap("Número de Teléfono");
        phone.Type(usuario.Contains('@') ? "EntryEmail" : "EntryTelefono", usuario);
        phone.Tap("Acceder");
        phone.Type("PasswordEntry", password);
        phone.Tap("Acceder");
        Assert.True(phone.WaitFor(() => phone.CurrentPage is InicioPage), phone.Show());
    }
}
