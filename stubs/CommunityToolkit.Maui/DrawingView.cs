// Stand-in for CommunityToolkit.Maui (Core.IDrawingLine, Views.DrawingLine, Views.DrawingView): the
// signature pad. The lines are drawn with the finger on a device; here the host adds them to Lines.
// GetImageStream really draws the lines with SkiaSharp into a PNG of the wanted size, in the toolkit's
// default ink (black, 5 wide: the app sets no other).
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core;
using SkiaSharp;

namespace CommunityToolkit.Maui.Core
{
    public interface IDrawingLine
    {
        ObservableCollection<PointF> Points { get; }
    }
}

namespace CommunityToolkit.Maui.Views
{
    public class DrawingLine : IDrawingLine
    {
        public ObservableCollection<PointF> Points { get; } = new();
    }

    public class DrawingView : View
    {
        public static readonly BindableProperty LinesProperty = BindableProperty.Create(nameof(Lines),
            typeof(ObservableCollection<IDrawingLine>), typeof(DrawingView), defaultBindingMode: BindingMode.TwoWay,
            defaultValueCreator: _ => new ObservableCollection<IDrawingLine>());

        public ObservableCollection<IDrawingLine> Lines
        {
            get => (ObservableCollection<IDrawingLine>)GetValue(LinesProperty);
            set => SetValue(LinesProperty, value);
        }

        // Like the toolkit: the drawing is moved to the top left corner and shrunk to fit the size.
        public static Task<Stream> GetImageStream(IEnumerable<IDrawingLine> lines, Size desiredSize, Color background)
        {
            var points = lines.SelectMany(l => l.Points).ToList();
            if (points.Count == 0 || desiredSize.Width < 1 || desiredSize.Height < 1)
                return Task.FromResult(Stream.Null);

            float minX = points.Min(p => p.X), minY = points.Min(p => p.Y);
            float width = Math.Max(1, points.Max(p => p.X) - minX), height = Math.Max(1, points.Max(p => p.Y) - minY);
            float scale = Math.Min(1, Math.Min((float)desiredSize.Width / width, (float)desiredSize.Height / height));

            using var surface = SKSurface.Create(new SKImageInfo((int)desiredSize.Width, (int)desiredSize.Height));
            var canvas = surface.Canvas;
            canvas.Clear(new SKColor((byte)(background.Red * 255), (byte)(background.Green * 255), (byte)(background.Blue * 255), (byte)(background.Alpha * 255)));
            using var paint = new SKPaint
            {
                Color = SKColors.Black,
                StrokeWidth = 5 * scale,
                Style = SKPaintStyle.Stroke,
                StrokeCap = SKStrokeCap.Round,
                StrokeJoin = SKStrokeJoin.Round,
                IsAntialias = true
            };
            foreach (var line in lines)
            {
                using var path = new SKPath();
                foreach (var p in line.Points)
                {
                    var point = new SKPoint((p.X - minX) * scale, (p.Y - minY) * scale);
                    if (path.IsEmpty) path.MoveTo(point); else path.LineTo(point);
                }
                canvas.DrawPath(path, paint);
            }

            using var image = surface.Snapshot();
            using var data = image.Encode(SKEncodedImageFormat.Png, 100);
            return Task.FromResult<Stream>(new MemoryStream(data.ToArray()));
        }
    }
}
