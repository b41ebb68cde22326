// Stands in for the phone's device services, MAUI Essentials: Preferences (a file in the phone's data folder), AppInfo,
// DeviceInfo, DeviceDisplay, Geolocation and Geocoding (the position the phone is given), Launcher, Share, PhoneDialer,
// Clipboard, Screenshot, FileSystem, MediaPicker (the camera: a file the user gives), Map, MainThread, and the
// permission answers (Lib.Harmony on BasePlatformPermission: granted unless the user denies).
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using HarmonyLib;

namespace Obverio.App.Banca.Host;

public partial class Phone
{
    void SetUpDevice()
    {
        Position ??= new Location(19.4326, -99.1332);
        Place ??= new Placemark { CountryName = "México", AdminArea = "CDMX", Locality = "Ciudad de México", SubLocality = "Centro", Thoroughfare = "Av. Juárez", SubThoroughfare = "1" };
        Essential(typeof(Preferences), new FilePreferences(Path.Combine(DataDir, "preferences.json")));
        Essential(typeof(AppInfo), new DeviceAppInfo(this));
        Essential(typeof(DeviceInfo), new AndroidDeviceInfo());
        Essential(typeof(DeviceDisplay), new Display());
        Essential(typeof(Geolocation), new Gps(this));
        Essential(typeof(Geocoding), new Geocoder(this));
        Essential(typeof(Launcher), new DeviceLauncher(this));
        Essential(typeof(Share), new DeviceShare(this));
        Essential(typeof(PhoneDialer), new Dialer(this));
        Essential(typeof(Clipboard), new DeviceClipboard());
        Essential(typeof(Screenshot), new DeviceScreenshot(this));
        Essential(typeof(FileSystem), new DeviceFileSystem(DataDir));
        Essential(typeof(MediaPicker), new Camera(this));
        Essential(typeof(Map), new Maps(this));
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, new object[] { (Func<bool>)(() => !_ui.IsDispatchRequired), (Action<Action>)(a => _ui.Dispatch(a)) });
        PatchPermissions();
    }

    static void Essential(Type t, object impl) =>
        t.GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Single(m => m.Name is "SetDefault" or "SetCurrent").Invoke(null, new[] { impl });

    static bool _patched;
    static void PatchPermissions()
    {
        if (_patched) return;
        _patched = true;
        var harmony = new Harmony("obverio.host.permissions");
        var prefix = new HarmonyMethod(typeof(Phone).GetMethod(nameof(PermissionAnswer), BindingFlags.Static | BindingFlags.NonPublic));
        foreach (var name in new[] { "CheckStatusAsync", "RequestAsync" })
            harmony.Patch(typeof(Permissions.BasePlatformPermission).GetMethod(name), prefix);
    }

    static bool PermissionAnswer(object __instance, ref Task<PermissionStatus> __result)
    {
        var denied = Current?.Denied.Contains(__instance.GetType().Name) == true;
        __result = Task.FromResult(denied ? PermissionStatus.Denied : PermissionStatus.Granted);
        return false;
    }

    /// <summary>The camera: the next <see cref="TakePhoto"/> answers the app's capture.</summary>
    public bool TakePhoto(string file)
    {
        var pending = Interlocked.Exchange(ref _photo, null);
        if (pending == null) return false;
        pending.TrySetResult(file == null ? null : new FileResult(Path.GetFullPath(file)));
        return true;
    }

    sealed class FilePreferences : IPreferences
    {
        readonly string _file;
        readonly Dictionary<string, string> _values;
        public FilePreferences(string file)
        {
            _file = file;
            _values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new();
        }
        static string K(string key, string shared) => string.IsNullOrEmpty(shared) ? key : shared + "/" + key;
        void Save() => File.WriteAllText(_file, JsonSerializer.Serialize(_values));
        public bool ContainsKey(string key, string sharedName = null) { lock (_values) return _values.ContainsKey(K(key, sharedName)); }
        public void Remove(string key, string sharedName = null) { lock (_values) { _values.Remove(K(key, sharedName)); Save(); } }
        public void Clear(string sharedName = null) { lock (_values) { _values.Clear(); Save(); } }
        public void Set<T>(string key, T value, string sharedName = null)
        {
            lock (_values)
            {
                if (value == null) _values.Remove(K(key, sharedName));
                else _values[K(key, sharedName)] = value is DateTime d ? d.ToBinary().ToString() : Convert.ToString(value, CultureInfo.InvariantCulture);
                Save();
            }
        }
        public T Get<T>(string key, T defaultValue, string sharedName = null)
        {
            lock (_values)
            {
                if (!_values.TryGetValue(K(key, sharedName), out var s)) return defaultValue;
                if (typeof(T) == typeof(DateTime)) return (T)(object)DateTime.FromBinary(long.Parse(s));
                return (T)Convert.ChangeType(s, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture);
            }
        }
    }

    sealed class DeviceAppInfo(Phone p) : IAppInfo
    {
        public string PackageName => "com.obverio.app.banca";
        public string Name => "Obverio App Banca";
        public string VersionString => p.AppVersion;
        public Version Version => Version.Parse(p.AppVersion);
        public string BuildString => "1";
        public void ShowSettingsUI() => p.Say("(dispositivo) se abren los ajustes de la app");
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class AndroidDeviceInfo : IDeviceInfo
    {
        public string Model => "Host";
        public string Manufacturer => "Obverio";
        public string Name => "host";
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class Display : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        public DisplayInfo MainDisplayInfo => new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class Gps(Phone p) : IGeolocation
    {
        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(p.Position);
        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(p.Position);
        public bool IsListeningForeground => false;
        public bool IsEnabled => true;
        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
        public void StopListeningForeground() { }
    }

    sealed class Geocoder(Phone p) : IGeocoding
    {
        public Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            p.Place.Location = new Location(latitude, longitude);
            return Task.FromResult<IEnumerable<Placemark>>(new[] { p.Place });
        }
        public Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult<IEnumerable<Location>>(new[] { p.Position });
    }

    sealed class DeviceLauncher(Phone p) : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) { p.Say("(dispositivo) abre " + uri); return Task.FromResult(true); }
        public Task<bool> OpenAsync(OpenFileRequest request) { p.Say("(dispositivo) abre el archivo " + request.File?.FullPath); return Task.FromResult(true); }
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    sealed class DeviceShare(Phone p) : IShare
    {
        public Task RequestAsync(ShareTextRequest request) { p.Say("(dispositivo) compartir texto: " + request.Text + " " + request.Uri); return Task.CompletedTask; }
        public Task RequestAsync(ShareFileRequest request) { p.Say("(dispositivo) compartir archivo: " + request.File?.FullPath); return Task.CompletedTask; }
        public Task RequestAsync(ShareMultipleFilesRequest request) { p.Say("(dispositivo) compartir " + request.Files?.Count + " archivos"); return Task.CompletedTask; }
    }

    sealed class Dialer(Phone p) : IPhoneDialer
    {
        public bool IsSupported => true;
        public void Open(string number) => p.Say("(dispositivo) llamar a " + number);
    }

    sealed class DeviceClipboard : IClipboard
    {
        string _text;
        public bool HasText => _text != null;
        public Task SetTextAsync(string text) { _text = text; ClipboardContentChanged?.Invoke(this, EventArgs.Empty); return Task.CompletedTask; }
        public Task<string> GetTextAsync() => Task.FromResult(_text);
        public event EventHandler<EventArgs> ClipboardContentChanged;
    }

    sealed class DeviceScreenshot(Phone p) : IScreenshot
    {
        public bool IsCaptureSupported => true;
        public Task<IScreenshotResult> CaptureAsync() => Task.FromResult<IScreenshotResult>(new Shot(p.Ui(p.Screen)));
    }

    /// <summary>A screenshot: the screen as text, drawn into a PNG.</summary>
    sealed class Shot(string text) : IScreenshotResult
    {
        readonly string[] _lines = text.Split('\n');
        public int Width => 540;
        public int Height => 20 * _lines.Length + 20;
        public Task<Stream> OpenReadAsync(ScreenshotFormat format = ScreenshotFormat.Png, int quality = 100)
        {
            var ms = new MemoryStream();
            using (var bmp = new SkiaSharp.SKBitmap(Width, Height))
            using (var canvas = new SkiaSharp.SKCanvas(bmp))
            using (var font = new SkiaSharp.SKFont { Size = 14 })
            using (var paint = new SkiaSharp.SKPaint { Color = SkiaSharp.SKColors.Black })
            {
                canvas.Clear(SkiaSharp.SKColors.White);
                for (int i = 0; i < _lines.Length; i++) canvas.DrawText(_lines[i], 8, 20 * (i + 1), font, paint);
                bmp.Encode(ms, format == ScreenshotFormat.Jpeg ? SkiaSharp.SKEncodedImageFormat.Jpeg : SkiaSharp.SKEncodedImageFormat.Png, quality);
            }
            ms.Position = 0;
            return Task.FromResult<Stream>(ms);
        }
        public async Task CopyToAsync(Stream destination, ScreenshotFormat format = ScreenshotFormat.Png, int quality = 100) =>
            await (await OpenReadAsync(format, quality)).CopyToAsync(destination);
        public Task<byte[]> ToPixelBufferAsync() => Task.FromResult(new byte[Width * Height * 4]);
    }

    sealed class DeviceFileSystem(string dir) : IFileSystem
    {
        public string CacheDirectory => Path.Combine(dir, "cache");
        public string AppDataDirectory => Path.Combine(dir, "files");
        string Packaged(string f) => Path.Combine(AppContext.BaseDirectory, f);
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Packaged(filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Packaged(filename)));
    }

    sealed class Camera(Phone p) : IMediaPicker
    {
        public bool IsCaptureSupported => true;
        Task<FileResult> Open(string what)
        {
            var tcs = new TaskCompletionSource<FileResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            p._photo = tcs;
            p.Say($"(dispositivo) {what}: escriba  foto <archivo>  (o  atrás  para cancelar)");
            return tcs.Task;
        }
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Open("galería abierta");
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Open("cámara abierta");
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Open("galería abierta");
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Open("cámara abierta");
        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => new() { await Open("galería abierta") };
        public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => new() { await Open("galería abierta") };
    }

    sealed class Maps(Phone p) : IMap
    {
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) { p.Say($"(dispositivo) mapa en {latitude}, {longitude}"); return Task.CompletedTask; }
        public Task OpenAsync(Placemark placemark, MapLaunchOptions options) { p.Say("(dispositivo) mapa en " + placemark); return Task.CompletedTask; }
        public async Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options) { await OpenAsync(latitude, longitude, options); return true; }
        public async Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options) { await OpenAsync(placemark, options); return true; }
    }
}
