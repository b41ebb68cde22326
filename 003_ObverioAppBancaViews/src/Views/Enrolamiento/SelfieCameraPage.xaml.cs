/*
 * Draws a dimmed overlay with a rounded-square window over the camera view, gives that window's
 * position and size to the camera control, and forwards the control's photo results through the
 * page's own event. Tapping the canvas repaints it, and the two buttons animate before switching
 * camera or capturing.
 */
using CommunityToolkit.Maui.Views;
using Obverio.App.Banca.Views.Controls;
using Obverio.App.Banca.Views.Views.Controls;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class SelfieCameraPage
{
    public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);
    public event PhotoResultEventHandler? OnPhotoResult;

    public SelfieCameraPage()
    {
        InitializeComponent();

        // Subscribed once, so each capture raises OnPhotoResult once.
        CustomCamera.OnPhotoResult += (result) =>
        {
            OnPhotoResult?.Invoke(result);
        };

        var tapGestureRecognizer = new TapGestureRecognizer();
        tapGestureRecognizer.Tapped += (sender, args) =>
        {
            canvasView.InvalidateSurface();
        };

        canvasView.GestureRecognizers.Add(tapGestureRecognizer);
    }

    private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
    {
        var info = args.Info;
        var surface = args.Surface;
        var canvas = surface.Canvas;

        canvas.Clear();

        using var borderPaint = new SKPaint();
        
        // SrcOut keeps the source only where the canvas is empty, so on the cleared canvas the
        // first rect comes out translucent black, and the fully transparent second draw then turns
        // the rounded rect's pixels transparent, cutting the window.
        borderPaint.BlendMode = SKBlendMode.SrcOut;
        borderPaint.Color = SKColor.Parse("#66000000");

        var canvasHeight = info.Height;

        canvas.DrawRect(0, 0, info.Width, canvasHeight, borderPaint);

        var colorBorder = "#00FFFFFF";

        borderPaint.Color = SKColor.Parse(colorBorder);

        // These are surface pixels, so on a 1080x1920 surface the window starts at (140, 560); a
        // surface narrower than 800 gives a negative X.
        int width = 800;
        int height = 800;
        int radiusX = 60;
        int radiusY = 60;

        var centerRectX = info.Width / 2;
        var centerRectY = info.Height / 2;

        var photo_X = centerRectX - width / 2;
        var photo_Y = centerRectY - height / 2;

        canvas.DrawRoundRect(photo_X, photo_Y, width, height, radiusX, radiusY, borderPaint);

        // Set on every repaint, so the camera always holds the window from the latest paint.
        CustomCamera.PhotoX = photo_X;
        CustomCamera.PhotoY = photo_Y;
        CustomCamera.PhotoWidth = width;
        CustomCamera.PhotoHeigth = height;
    }

    private async void SwicthCamerasTapped(object sender, TappedEventArgs e)
    {
        // The press animation runs for 400 ms in total before the camera action starts.
        await SwitchCameraButton.ScaleTo(0.8, 200);
        await SwitchCameraButton.ScaleTo(1, 200);
        CustomCamera.SwitchCamera();
    }

    private async void TakePhoto_OnTapped(object sender, TappedEventArgs e)
    {
        await CaptureButton.ScaleTo(0.8, 200);
        await CaptureButton.ScaleTo(1, 200);

            
        CustomCamera.TakePhoto();
    }
}
