// Stands in for the phone's device services, MAUI Essentials: Preferences (a file in the phone's data folder, so a
// second start remembers), AppInfo, DeviceInfo, DeviceDisplay, Geolocation and Geocoding (the position the phone is
// given), Launcher, Share, PhoneDialer, Clipboard, Screenshot, FileSystem and the documents folder (the app's storage in
// the phone's data folder), MediaPicker (the camera: a file the user gives), Map, MainThread, the answers to permission
// requests (Lib.Harmony: granted unless the user denies), and a view drawn into an image (VisualElement.CaptureAsync,
// Lib.Harmony: what the screen shows of it).
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;
using HarmonyLib;
using SkiaSharp;

namespace Obverio.App.Banca.Host;

public partial class Phone
{
    /// <summary>
    /// Unlike MAUI Geolocation, which reads the device's location provider, every position request
    /// here returns this settable value.
    /// </summary>
    public Location Position { get; set; } = new(19.4326, -99.1332);
    /// <summary>The address reverse geocoding finds at the phone's position.</summary>
    public Placemark Place { get; set; } = new() { CountryName = "México", AdminArea = "Ciudad de México", Locality = "Cuauhtémoc", SubLocality = "Centro", Thoroughfare = "Av. Juárez", SubThoroughfare = "10" };
    public string AppVersion { get; set; } = "1.0.0";
    /// <summary>Permissions the user denies (LocationWhenInUse, Camera…); the others are granted.</summary>
    public HashSet<string> Denied { get; } = new(StringComparer.OrdinalIgnoreCase);

    TaskCompletionSource<FileResult> _photo;

    void SetUpDevice()
    {
        // the app's documents folder (SpecialFolder.MyDocuments) is its own storage, as on Android
        var files = Directory.CreateDirectory(Path.Combine(DataDir, "files")).FullName;
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);
        foreach (var (type, impl) in new (Type, object)[]
        {
            (typeof(Preferences), new FilePreferences(Path.Combine(DataDir, "preferences.json"))),
            (typeof(AppInfo), new DeviceAppInfo(this)), (typeof(DeviceInfo), new AndroidDevice()), (typeof(DeviceDisplay), new Display()),
            (typeof(Geolocation), new Gps(this)), (typeof(Geocoding), new Geocoder(this)), (typeof(Launcher), new DeviceLauncher(this)),
            (typeof(Share), new DeviceShare(this)), (typeof(PhoneDialer), new Dialer(this)), (typeof(Clipboard), new DeviceClipboard()),
            (typeof(Screenshot), new DeviceScreenshot(this)), (typeof(FileSystem), new DeviceFileSystem(DataDir, files)),
            (typeof(MediaPicker), new Camera(this)), (typeof(Map), new Maps(this)),
        })
            type.GetMethods(BindingFlags.Static | BindingFlags.NonPublic).Single(m => m.Name is "SetDefault" or "SetCurrent").Invoke(null, new[] { impl });
        typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
            .Invoke(null, new object[] { (Func<bool>)(() => !_ui.IsDispatchRequired), (Action<Action>)(a => _ui.Dispatch(a)) });
        if (!_patched)
        {
            _patched = true;
            var harmony = new Harmony("obverio.host.permissions");
            var answer = new HarmonyMethod(typeof(Phone).GetMethod(nameof(PermissionAnswer), BindingFlags.Static | BindingFlags.NonPublic));
            harmony.Patch(typeof(Permissions.BasePlatformPermission).GetMethod("CheckStatusAsync"), answer);
            harmony.Patch(typeof(Permissions.BasePlatformPermission).GetMethod("RequestAsync"), answer);
            // a file the camera or gallery gave is read from the phone's storage
            harmony.Patch(typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic),
                new HarmonyMethod(typeof(Phone).GetMethod(nameof(ReadFile), BindingFlags.Static | BindingFlags.NonPublic)));
            harmony.Patch(typeof(Microsoft.Maui.ViewExtensions).GetMethod(nameof(Microsoft.Maui.ViewExtensions.CaptureAsync), new[] { typeof(IView) }),
                new HarmonyMethod(typeof(Phone).GetMethod(nameof(CaptureView), BindingFlags.Static | BindingFlags.NonPublic)));
        }
    }

    static bool _patched;

    static bool ReadFile(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(File.OpenRead(__instance.FullPath));
        return false;
    }

    static bool CaptureView(IView view, ref Task<IScreenshotResult> __result)
    {
        __result = Task.FromResult<IScreenshotResult>(Current.Capture((Element)view));
        return false;
    }

    /// <summary>What the screen shows of <paramref name="e"/>, drawn into an image.</summary>
    Shot Capture(Element e)
    {
        var sb = new StringBuilder();
        Write(e, sb);
        return new Shot(sb.ToString().TrimEnd().Split('\n'));
    }

    /// <summary>The PNG of what the screen shows of <paramref name="e"/>.</summary>
    protected byte[] Png(Element e)
    {
        using var s = (MemoryStream)Capture(e).OpenReadAsync().Result;
        return s.ToArray();
    }

    static bool PermissionAnswer(object __instance, ref Task<PermissionStatus> __result)
    {
        // Both CheckStatusAsync and RequestAsync answer Denied only when the permission's class
        // name is in Denied, and Granted otherwise, with no prompt; returning false makes Harmony
        // skip the original method.
        __result = Task.FromResult(Current?.Denied.Contains(__instance.GetType().Name) == true ? PermissionStatus.Denied : PermissionStatus.Granted);
        return false;
    }

    /// <summary>Answers the open camera or gallery (MediaPicker) with a file, or cancels it (null); false when none is open.</summary>
    public bool TakePhoto(string file)
    {
        var pending = Interlocked.Exchange(ref _photo, null);
        pending?.TrySetResult(file == null ? null : new FileResult(Path.GetFullPath(file)));
        return pending != null;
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
        /// <summary>
        /// Unlike MAUI, where Clear(sharedName) empties only that shared container, this empties
        /// every key, shared or not, and rewrites the file.
        /// </summary>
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
        public string PackageName => "com.dorvedor.beneficiosandroid.zensarix";
        public string Name => "Zensarix";
        public string VersionString => p.AppVersion;
        public Version Version => Version.Parse(p.AppVersion);
        public string BuildString => "1";
        public void ShowSettingsUI() => p.Say("(dispositivo) se abren los ajustes de la app");
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class AndroidDevice : IDeviceInfo
    {
        public string Model => "Host";
        public string Manufacturer => "Obverio";
        public string Name => "host";
        public string VersionString => "13";
        public Version Version => new(13, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    sealed class Display : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        /// <summary>
        /// The display is fixed: 1080×2340, portrait, density 2.75, 60 Hz, where MAUI reports the
        /// real screen; MainDisplayInfoChanged never fires here.
        /// </summary>
        public DisplayInfo MainDisplayInfo => new(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class Gps(Phone p) : IGeolocation
    {
        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(p.Position);
        /// <summary>
        /// The request's accuracy and timeout and the cancellation token are ignored here; MAUI
        /// queries the location provider, may return null, and can be cancelled.
        /// </summary>
        public Task<Location> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(p.Position);
        public bool IsListeningForeground => false;
        public bool IsEnabled => true;
        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged { add { } remove { } }
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed { add { } remove { } }
        /// <summary>
        /// Foreground listening never starts here, so LocationChanged never fires, whereas MAUI
        /// subscribes to location updates and returns true on success.
        /// </summary>
        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
        public void StopListeningForeground() { }
    }

    sealed class Geocoder(Phone p) : IGeocoding
    {
        public Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude)
        {
            // Any coordinates give back the same Placemark object with only its Location
            // overwritten, instead of a real reverse-geocoding lookup; GetLocationsAsync likewise
            // ignores the address.
            p.Place.Location = new Location(latitude, longitude);
            return Task.FromResult<IEnumerable<Placemark>>(new[] { p.Place });
        }
        public Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult<IEnumerable<Location>>(new[] { p.Position });
    }

    sealed class DeviceLauncher(Phone p) : ILauncher
    {
        /// <summary>
        /// Every URI reports as openable, where MAUI checks whether an installed app can handle it;
        /// OpenAsync only announces the URI through Say.
        /// </summary>
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
        public Task<bool> OpenAsync(Uri uri) { p.Say("(dispositivo) abre " + uri); return Task.FromResult(true); }
        public Task<bool> OpenAsync(OpenFileRequest request) { p.Say("(dispositivo) abre el archivo " + request.File?.FullPath); return Task.FromResult(true); }
        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    sealed class DeviceShare(Phone p) : IShare
    {
        public Task RequestAsync(ShareTextRequest request) { p.Say($"(dispositivo) comparte el texto: {request.Text} {request.Uri}"); return Task.CompletedTask; }
        public Task RequestAsync(ShareFileRequest request) { p.Say("(dispositivo) comparte el archivo " + request.File?.FullPath); return Task.CompletedTask; }
        public Task RequestAsync(ShareMultipleFilesRequest request) { p.Say($"(dispositivo) comparte {request.Files?.Count} archivos"); return Task.CompletedTask; }
    }

    sealed class Dialer(Phone p) : IPhoneDialer
    {
        public bool IsSupported => true;
        public void Open(string number) => p.Say("(dispositivo) llama a " + number);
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
        /// <summary>
        /// The capture is the screen's text drawn line by line into a 720-pixel-wide image, not the
        /// pixels MAUI would grab.
        /// </summary>
        public Task<IScreenshotResult> CaptureAsync() => Task.FromResult<IScreenshotResult>(new Shot(p.Ui(p.Screen).Split('\n')));
    }

    /// <summary>A screenshot: the screen as text, drawn into an image.</summary>
    sealed class Shot(string[] lines) : IScreenshotResult
    {
        public int Width => 720;
        public int Height => 24 * lines.Length + 24;
        public Task<Stream> OpenReadAsync(ScreenshotFormat format = ScreenshotFormat.Png, int quality = 100)
        {
            using var bmp = new SKBitmap(Width, Height);
            using (var canvas = new SKCanvas(bmp))
            using (var font = new SKFont { Size = 16 })
            using (var ink = new SKPaint { Color = SKColors.Black })
            {
                canvas.Clear(SKColors.White);
                for (int i = 0; i < lines.Length; i++) canvas.DrawText(lines[i], 10, 24 * (i + 1), font, ink);
            }
            var ms = new MemoryStream();
            bmp.Encode(ms, format == ScreenshotFormat.Jpeg ? SKEncodedImageFormat.Jpeg : SKEncodedImageFormat.Png, quality);
            ms.Position = 0;
            return Task.FromResult<Stream>(ms);
        }
        public async Task CopyToAsync(Stream destination, ScreenshotFormat format = ScreenshotFormat.Png, int quality = 100) =>
            await (await OpenReadAsync(format, quality)).CopyToAsync(destination);
    }

    sealed class DeviceFileSystem(string dir, string files) : IFileSystem
    {
        public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dir, "cache")).FullName;
        public string AppDataDirectory => files;
        public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
        public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    /// <summary>The camera and the gallery: the app waits until the user gives a file (photo) or goes back.</summary>
    sealed class Camera(Phone p) : IMediaPicker
    {
        public bool IsCaptureSupported => true;
        Task<FileResult> Open()
        {
            // No picker UI opens here: the returned task stays pending until TakePhoto completes
            // it with a file, or with null for a cancel.
            p._photo = new TaskCompletionSource<FileResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            return p._photo.Task;
        }
        public Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => Open();
        public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options = null) => Open();
        public Task<FileResult> PickVideoAsync(MediaPickerOptions options = null) => Open();
        public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options = null) => Open();
        public async Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options = null) => new() { await Open() };
        public async Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options = null) => new() { await Open() };
    }

    sealed class Maps(Phone p) : IMap
    {
        public Task OpenAsync(double latitude, double longitude, MapLaunchOptions options) { p.Say($"(dispositivo) mapa en {latitude}, {longitude}"); return Task.CompletedTask; }
        public Task OpenAsync(Placemark placemark, MapLaunchOptions options) { p.Say("(dispositivo) mapa en " + placemark); return Task.CompletedTask; }
        public async Task<bool> TryOpenAsync(double latitude, double longitude, MapLaunchOptions options) { await OpenAsync(latitude, longitude, options); return true; }
        public async Task<bool> TryOpenAsync(Placemark placemark, MapLaunchOptions options) { await OpenAsync(placemark, options); return true; }
    }
}
