// Stands in for the Android phone that runs Obverio App Banca: starts it as Android does (MainApplication, then the
// Window, then MainActivity.OnCreate) and brings it the device's events: a tapped push notification, a QR seen by
// the camera, a photo taken by the camera pages, a fingerprint answer, a permission answer, a touch.
using System.Globalization;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Mopups.Services;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using The49.Maui.BottomSheet;
using ZXing.Net.Maui.Controls;
using Obverio.App.Banca.Models.Helpers;
using Obverio.App.Banca.Models.Services.Settings;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Views.Controls;

namespace Obverio.App.Banca.Host;

public class BancaPhone : Phone
{
    public MainActivity Activity { get; private set; }
    string _cameraSees;
    readonly HashSet<View> _cameras = new(), _waiting = new();
    readonly HashSet<Page> _drawn = new();
    int _toasts = CommunityToolkit.Maui.Alerts.Toast.Shown.Count;
    readonly System.Runtime.CompilerServices.ConditionalWeakTable<WebView, HashSet<string>> _webs = new();

    BancaPhone(string dataDir) : base(dataDir) { }

    /// <summary>Starts the app against <paramref name="endpoint"/> (the API gateway), keeping the device's data in <paramref name="dataDir"/>.</summary>
    public static BancaPhone Start(string endpoint, string dataDir, Action<BancaPhone> device = null)
    {
        var phone = new BancaPhone(dataDir);
        device?.Invoke(phone);
        // a phone started again in the same process: a new process of the app, whose static state starts empty,
        // and what an earlier app left on screen is gone
        foreach (var p in typeof(GlobalSetting).GetProperties(BindingFlags.Static | BindingFlags.Public))
            p.SetValue(null, p.PropertyType.IsValueType ? Activator.CreateInstance(p.PropertyType) : null);
        SessionExpiredManager.StopSessionExpire();
        foreach (var popup in MopupService.Instance.PopupStack.ToList()) _ = MopupService.Instance.RemovePageAsync(popup);
        foreach (var sheet in BottomSheet.OpenSheets.ToList()) _ = sheet.DismissAsync();
        ((FingerprintImplementation)CrossFingerprint.Current).Answer(FingerprintAuthenticationResultStatus.Canceled);
        phone.Boot(() =>
            {
                var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                app.OnCreate();
                return app.Services;
            },
            beforeApp: () => GlobalSetting.DefaultEndpoint = endpoint,
            afterWindow: () =>
            {
                phone.Activity = new MainActivity();
                phone.Call("OnCreate", (Bundle)null);
            });
        return phone;
    }

    // Android calls the activity's protected callbacks
    void Call(string callback, object arg) =>
        typeof(MainActivity).GetMethod(callback, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(Activity, new[] { arg });

    // bottom sheets, then popups over them, then the platform's alerts
    protected override IEnumerable<Element> Overlays() =>
        BottomSheet.OpenSheets.Cast<Element>().Concat(MopupService.Instance.PopupStack).Concat(base.Overlays());

    protected override bool BackOverlay()
    {
        if (base.BackOverlay()) return true;
        if (MopupService.Instance.PopupStack.LastOrDefault() is { } top)
        {
            if (!top.SendBackButtonPressed()) _ = MopupService.Instance.PopAsync();
            return true;
        }
        if (BottomSheet.OpenSheets.LastOrDefault() is not { } sheet) return false;
        if (sheet.IsCancelable) _ = sheet.DismissAsync();
        return true;
    }

    // ---- device events ----

    /// <summary>The user taps a push notification: Android hands its Intent to MainActivity.OnNewIntent.</summary>
    public string Notify(string pageToOpen, string parameters = null, string title = null, string message = null) => Act(() =>
    {
        var intent = new Intent();
        intent.PutExtra("pageToOpen", pageToOpen);
        intent.PutExtra("parameters", parameters);
        intent.PutExtra("title", title);
        intent.PutExtra("message", message);
        Call("OnNewIntent", intent);
    });

    /// <summary>The user touches the screen (Android calls OnUserInteraction before the touch goes to the app).</summary>
    public string Touch() => Touch(() => { });

    protected override void Touched() => Activity?.OnUserInteraction();

    /// <summary>The camera sees this file: it answers the open camera (MediaPicker) or the camera views waiting for a
    /// photo (a capture of CustomCameraPage, the current challenge of FaceCameraPage), and later captures.</summary>
    public string Photo(string file) => Act(() =>
    {
        _cameraSees = File.Exists(file) ? Path.GetFullPath(file) : throw new HostException($"no existe el archivo {file}");
        if (TakePhoto(_cameraSees)) return;
        foreach (var c in Waiting()) Shoot(c);
    });

    /// <summary>The cameras waiting for a photo that are on the screen: one whose page was left takes none.</summary>
    List<View> Waiting()
    {
        // asked on every check of a settling app: the screen is walked only when some camera waits
        if (_waiting.Count == 0) return new();
        var shown = Showing().ToHashSet();
        return _waiting.Where(shown.Contains).ToList();
    }

    void Shoot(View camera)
    {
        _waiting.Remove(camera);
        var bytes = File.ReadAllBytes(_cameraSees);
        if (camera is FaceCameraPage face) { face.SetFaceResult(bytes, face.Mode); return; }
        using var bmp = SkiaSharp.SKBitmap.Decode(bytes);
        ((CustomCameraPage)camera).SetPhotoResult(bytes, bmp?.Width ?? -1, bmp?.Height ?? -1);
    }

    /// <summary>The camera of the page on screen decodes a QR code with this text.</summary>
    public string Qr(string text) => Act(() =>
    {
        if (!Walk(CurrentPage).OfType<CameraBarcodeReaderView>().Any(r => r.Detect(text)))
            throw new HostException("no hay un lector de QR activo en la pantalla");
    });

    /// <summary>The user signs with a finger on the signature pad on screen: one stroke goes into its Lines.</summary>
    public string Sign() => Act(() =>
    {
        var pad = Walk(Top).OfType<CommunityToolkit.Maui.Views.DrawingView>().LastOrDefault() ?? throw new HostException("no hay un recuadro de firma en la pantalla");
        var line = new CommunityToolkit.Maui.Views.DrawingLine();
        for (var x = 0; x <= 200; x += 10) line.Points.Add(new PointF(20 + x, 100 + (float)(40 * Math.Sin(x / 25.0))));
        pad.Lines.Add(line);
    });

    /// <summary>The user answers the fingerprint sensor: ok, fail or cancel.</summary>
    public string Finger(string answer) => Act(() =>
    {
        var status = answer switch
        {
            "ok" => FingerprintAuthenticationResultStatus.Succeeded,
            "fail" => FingerprintAuthenticationResultStatus.Failed,
            "cancel" => FingerprintAuthenticationResultStatus.Canceled,
            _ => throw new HostException("finger ok|fail|cancel"),
        };
        if (!((FingerprintImplementation)CrossFingerprint.Current).Answer(status))
            throw new HostException("el lector de huella no está pidiendo nada");
    });

    protected override IEnumerable<string> DeviceNotes()
    {
        if (((FingerprintImplementation)CrossFingerprint.Current).PendingRequest is { } f)
            yield return $"(dispositivo) lector de huella: {f.Title} — {f.Reason}: finger ok|fail|cancel";
        foreach (var c in Waiting()) yield return $"(dispositivo) la cámara espera una foto{(c is FaceCameraPage face ? " del reto " + face.Mode : "")}: photo <archivo>";
        foreach (var note in base.DeviceNotes()) yield return note;
    }

    protected override string Describe(Element e) => e switch
    {
        CameraBarcodeReaderView r => r.IsDetecting ? "(cámara leyendo QR: qr <texto>)" : "(cámara QR en pausa)",
        CommunityToolkit.Maui.Views.DrawingView d => $"(recuadro de firma, {d.Lines.Count} trazos: firma)",
        Microsoft.Maui.Controls.Maps.Map m => Mapa(m),
        CustomCameraPage or FaceCameraPage => $"(cámara{(_cameraSees == null ? "" : " ve " + Path.GetFileName(_cameraSees))}: photo <archivo>)",
        _ => base.Describe(e),
    };

    /// <summary>A map: where it is centred and its pins.</summary>
    static string Mapa(Microsoft.Maui.Controls.Maps.Map m)
    {
        var pins = m.Pins;
        var centro = m.VisibleRegion is { } r ? $" en {r.Center.Latitude:0.####}, {r.Center.Longitude:0.####}" : "";
        return $"(mapa{centro}, {pins.Count} marcas{string.Concat(pins.Where(p => !string.IsNullOrEmpty(p.Label)).Select(p => "; " + p.Label))}: mapa <lat> <lon>)";
    }

    /// <summary>The platform side of the views on screen: a page draws itself; a camera capture takes what the camera sees;
    /// each face challenge waits for the photo of the user doing it.</summary>
    protected override void OnScreen()
    {
        // a toast the app shows: the device says it
        while (_toasts < CommunityToolkit.Maui.Alerts.Toast.Shown.Count) Say("(dispositivo) aviso: " + CommunityToolkit.Maui.Alerts.Toast.Shown[_toasts++].Text);
        // a web view loads the page of its address: Navigating, then Navigated
        foreach (var w in Walk(CurrentPage).OfType<WebView>().Where(w => w.Source is UrlWebViewSource u && _webs.GetValue(w, _ => new()).Add(u.Url)))
        {
            var url = ((UrlWebViewSource)w.Source).Url;
            ((IWebViewController)w).SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, w.Source, url));
            ((IWebViewController)w).SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, w.Source, url, WebNavigationResult.Success));
        }
        // the platform's page mapping (App.SetHandlers on Android): a ContentPageBase draws itself into a PNG
        if (CurrentPage is Obverio.App.Banca.Views.ContentPageBase b && _drawn.Add(b)) b.OnDrawBitmap += (_, args) => args.ImageTransfer = Png(b);
        foreach (var c in Showing().OfType<View>().Where(v => v is CustomCameraPage or FaceCameraPage))
        {
            if (!_cameras.Add(c)) continue;
            // the camera page's shutter (a tappable shape with no name) is the "Disparador"
            if (c is CustomCameraPage && c.Parent is Layout l)
                foreach (var s in Walk(l).OfType<Microsoft.Maui.Controls.Shapes.Shape>().Where(s => s.GestureRecognizers.Count > 0 && string.IsNullOrEmpty(s.StyleId))) s.StyleId = "Disparador";
            if (c is CustomCameraPage cam) cam.OnTakePhoto += (_, _) => { _waiting.Add(cam); if (_cameraSees != null) Shoot(cam); };
            else
            {
                ((FaceCameraPage)c).OnSetFaceDetectionMode += (_, _) => _waiting.Add(c);
                if (((FaceCameraPage)c).Mode != FaceDetectionMode.Unknown) _waiting.Add(c);
            }
        }
    }

    // ---- typed commands ----

    public const string Help = """
        show                          la pantalla
        tap <texto|nombre|#n>         toca un botón, algo tocable, una pestaña o el elemento n de una lista
                                      (#n <texto>: lo que dice <texto> dentro del elemento n;
                                       <texto|nombre> @n: el n-ésimo de varios iguales, o de los que hay dentro)
        type <entrada> = <texto>      escribe en una entrada (por nombre o marcador)
        toggle <nombre|etiqueta|#n>   cambia un interruptor o casilla, o marca un botón de opción
        pick <selector> = <opción>    elige una opción (o una fecha dd/MM/yyyy)
        back                          botón atrás
        push <pageToOpen> | <parameters> | <title> | <message>   toca una notificación
        qr <texto>                    la cámara lee un código QR
        firma                         firma con el dedo en el recuadro de firma
        ruta <ruta>                   abre una ruta de la app (una página a la que nada lleva)
        photo <archivo>               la cámara ve esta foto
        finger ok|fail|cancel         respuesta del lector de huella
        permission <Nombre> grant|deny   respuesta a un permiso (LocationWhenInUse, Camera…)
        gps <lat> <lon>               posición del dispositivo
        touch                         el usuario toca la pantalla
        scroll [nombre] [y]           desliza una lista o vista (hasta y; sin y, hasta el final)
        swipe [texto|nombre] left|right   arrastra con el dedo una tarjeta a un lado, o pasa un carrusel
                                      al elemento siguiente (left) o anterior (right)
        mapa <lat> <lon>              toca el mapa de la pantalla en ese punto
        wait <segundos>               deja pasar el tiempo
        quit
        """;

    /// <summary>Carries out one typed command and returns the screen.</summary>
    public string Run(string line)
    {
        line = line.Trim();
        var sp = line.IndexOf(' ');
        var verb = (sp < 0 ? line : line[..sp]).ToLowerInvariant();
        var rest = sp < 0 ? "" : line[(sp + 1)..].Trim();
        string Left() => rest.Split('=', 2)[0].Trim();
        string Right() => rest.Contains('=') ? rest.Split('=', 2)[1].Trim() : throw new HostException("falta  = <valor>");
        switch (verb)
        {
            case "show": return Show();
            case "tap": return Tap(rest);
            case "type": return Type(Left(), Right());
            case "toggle": return Toggle(rest);
            case "pick": return Pick(Left(), Right());
            case "back": return Back();
            case "push":
                var p = rest.Split('|').Select(x => x.Trim()).Concat(new string[4]).ToArray();
                return Notify(p[0], p[1], p[2], p[3]);
            case "qr": return Qr(rest);
            case "firma": return Sign();
            case "ruta": return Act(() => _ = Shell.Current.GoToAsync(rest));
            case "photo": return Photo(rest);
            case "finger": return Finger(rest);
            case "permission" when rest.Split(' ') is [var name, var answer and ("grant" or "deny")]:
                if (answer == "deny") Denied.Add(name); else Denied.Remove(name);
                return Show();
            case "gps" when rest.Split(' ') is [var lat, var lon]:
                Position = Lugar(lat, lon);
                return Show();
            case "touch": return Touch();
            case "mapa" when rest.Split(' ') is [var mlat, var mlon]:
                return Act(() => (Walk(Top).OfType<Microsoft.Maui.Controls.Maps.Map>().LastOrDefault() ?? throw new HostException("no hay un mapa en la pantalla"))
                    .SendMapClicked(Lugar(mlat, mlon)));
            case "swipe" when rest.Split(' ') is [.., var lado and ("left" or "right")]:
                return Swipe(rest[..^lado.Length].Trim(), lado == "right");
            case "scroll":
                var sc = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var hasta = sc.Length > 0 && double.TryParse(sc[^1], CultureInfo.InvariantCulture, out var yy) ? yy : (double?)null;
                var vista = sc.Length > (hasta == null ? 0 : 1) ? sc[0] : "";
                return hasta == null ? Scroll(vista) : Scroll(vista, hasta.Value);
            case "wait":
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                Settle();
                return Show();
            default: throw new HostException("orden desconocida o incompleta; escriba  help");
        }
    }

    /// <summary>A place given as latitude and longitude ("19.43", "-99.13").</summary>
    public static Location Lugar(string lat, string lon) => new(double.Parse(lat, CultureInfo.InvariantCulture), double.Parse(lon, CultureInfo.InvariantCulture));
}
