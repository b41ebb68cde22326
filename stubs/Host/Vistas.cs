// Stands in for two parts of the phone's platform views: the image loader (an Image on screen whose source is a stream,
// as the app's authenticated card images are, has its stream read and decoded, as Android's image handler does) and
// the finger that scrolls a scroll view or a list (its Scrolled event, as the platform raises it).
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using SkiaSharp;

namespace Obverio.App.Banca.Host;

public partial class Phone
{
    readonly ConditionalWeakTable<ImageSource, object> _imagenes = new();

    /// <summary>The images the platform decoded from a stream source, as "ancho x alto", oldest first.</summary>
    public ConcurrentQueue<string> Images { get; } = new();

    /// <summary>Loads each stream image on the screen once, off the UI thread; a failure is said.</summary>
    void LoadImages()
    {
        foreach (var src in Showing().OfType<Image>().Select(i => i.Source).OfType<StreamImageSource>())
            if (!_imagenes.TryGetValue(src, out _))
            {
                _imagenes.Add(src, null);
                _ = Task.Run(async () =>
                {
                    try
                    {
                        using var s = await ((IStreamImageSource)src).GetStreamAsync();
                        using var bmp = SKBitmap.Decode(s);
                        Images.Enqueue(bmp == null ? "no es una imagen" : $"{bmp.Width}x{bmp.Height}");
                    }
                    catch (Exception e) { Say("! imagen: " + e.Message); }
                });
            }
    }

    /// <summary>The user scrolls the scroll view or list named <paramref name="what"/> (or the last one on screen) to
    /// <paramref name="y"/> (its end when none is given).</summary>
    public string Scroll(string what, double y = 100000) => Touch(() =>
    {
        var v = Walk(Top).Where(e => e is ScrollView or ListView or ItemsView && (what == "" || string.Equals(NameOf(e), what, StringComparison.OrdinalIgnoreCase)))
            .LastOrDefault() ?? throw new HostException($"no hay una lista o vista desplazable \"{what}\"");
        switch (v)
        {
            case ScrollView s: s.SetScrolledPosition(0, y); break;
            case ListView l: l.SendScrolled(new ScrolledEventArgs(0, y)); break;
            case ItemsView i: i.SendScrolled(new ItemsViewScrolledEventArgs { VerticalOffset = y, VerticalDelta = y }); break;
        }
    });
}
