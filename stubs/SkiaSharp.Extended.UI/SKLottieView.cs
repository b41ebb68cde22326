// Stand-in for SkiaSharp.Extended.UI (Controls.SKLottieView): the loading animation. It holds the
// properties the Loading control sets; there is nothing to animate on.
namespace SkiaSharp.Extended.UI.Controls;

public class SKLottieView : View
{
    public string Source { get; set; }
    public int RepeatCount { get; set; }
}
