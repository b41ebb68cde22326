using Obverio.App.Banca.Host;
using Obverio.App.Banca.Views;
using Obverio.App.Banca.Views.Views;
using Obverio.App.Banca.Views.Views.Enrolamiento;
using SkiaSharp;

namespace Obverio.App.Banca.Tests.Host;

/// <summary>What the user does again and again in the job tests: sign in, wait for a page or a text, open an account, type the NIP,
/// share a receipt, do the face challenges.</summary>
public static class Sesion
{
    /// <summary>Signs a customer in through the UI, from the Intro page to Inicio, on the customer's own (known) device.</summary>
    public static void IniciarSesion(BancaPhone phone, string usuario = "ana.lopez@correo.mx", string password = "Obverio2024")
    {
        // the phone is the customer's own: the device id the bank has on record (else the SMS step comes)
        phone.Ui(() => Microsoft.Maui.Storage.Preferences.Set("DeviceId", usuario.Contains("bruno") ? "disp-bruno-0001" : "disp-ana-0001"));
        Entrar(phone, usuario, password);
    }

    /// <summary>Intro → "Inicia sesión" → Login: the e-mail and "Acceder"; then, given a password, it and "Acceder" → Inicio.</summary>
    public static void Entrar(BancaPhone phone, string email, string password = null)
    {
        phone.En<IntroPage>();
        phone.Tap("Inicia sesión");
        phone.En<LoginPage>();
        phone.Type("EntryEmail", email);
        phone.Tap("Acceder");
        if (password == null) return;
        phone.Type("PasswordEntry", password);
        phone.Tap("Acceder");
        phone.En<InicioPage>();
    }

    public static void En<T>(this BancaPhone phone) => Assert.True(phone.WaitFor(() => phone.CurrentPage is T), phone.Show());

    public static void Ve(this BancaPhone phone, string texto) => Assert.True(phone.WaitFor(() => phone.Show().Contains(texto)), phone.Show());

    /// <summary>A message the app shows in a popup, closed with its Ok.</summary>
    public static void Aviso(this BancaPhone phone, string texto) { phone.Ve(texto); phone.Tap("Ok"); }

    /// <summary>Taps <paramref name="boton"/>: the app shows <paramref name="mensaje"/> in a popup, closed with its Ok.</summary>
    public static void Aviso(this BancaPhone phone, string boton, string mensaje)
    {
        Assert.Contains(mensaje, phone.Tap(boton));
        phone.Tap("Ok");
    }

    /// <summary>Inicio: taps the card ending in <paramref name="tarjeta"/> and answers the fingerprint sensor (→ CuentaPage if "ok").</summary>
    public static void AbrirCuenta(this BancaPhone phone, string tarjeta, string huella = "ok")
    {
        phone.Tap(tarjeta);
        phone.Ve("lector de huella");
        phone.Finger(huella);
        if (huella == "ok") phone.En<CuentaPage>();
    }

    /// <summary>Types the security code (NIP) and taps the button; returns the screen.</summary>
    public static string Nip(this BancaPhone phone, string nip, string boton = "Continuar")
    {
        phone.Type("Ingresa tu código de seguridad", nip);
        return phone.Tap(boton);
    }

    /// <summary>Taps "Compartir": the phone shares a file; returns it as the image it holds (null if it is none).</summary>
    public static SKBitmap Compartir(this BancaPhone phone)
    {
        const string comparte = "(dispositivo) comparte el archivo ";
        phone.Tap("Compartir");
        var compartido = phone.Log.LastOrDefault(l => l.StartsWith(comparte));
        Assert.True(compartido != null, phone.Show());
        // the app writes it in its own storage, in the phone's data folder
        Assert.StartsWith(phone.DataDir, compartido[comparte.Length..]);
        return SKBitmap.Decode(compartido[comparte.Length..]);
    }

    /// <summary>A small PNG: light on one side ("arriba": top, "izquierda": left) and dark on the other; "oscura": a photo of nothing.</summary>
    public static string Foto(string lado)
    {
        using var bmp = new SKBitmap(64, 64);
        for (var x = 0; x < 64; x++)
            for (var y = 0; y < 64; y++)
                bmp.SetPixel(x, y, lado != "oscura" && (lado == "arriba" ? y : x) < 32 ? SKColors.White : new SKColor(20, 20, 20));
        var file = Path.Combine(Directory.CreateTempSubdirectory("foto-").FullName, lado + ".png");
        File.WriteAllBytes(file, bmp.Encode(SKEncodedImageFormat.Png, 100).ToArray());
        return file;
    }

    /// <summary>The user does each face challenge in front of the camera, showing it <paramref name="foto"/>.</summary>
    public static void Retos(this BancaPhone phone, string foto)
    {
        phone.En<RetosFacialesCameraPage>();
        // each challenge waits for the photo of the user doing it
        bool Espera() => phone.WaitFor(() => phone.CurrentPage is not RetosFacialesCameraPage || phone.Show().Contains("la cámara espera una foto"));
        for (var i = 0; i < 6 && Espera() && phone.CurrentPage is RetosFacialesCameraPage; i++) phone.Photo(foto);
    }
}
