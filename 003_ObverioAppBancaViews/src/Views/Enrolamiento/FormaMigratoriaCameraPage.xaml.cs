/*
 * Shows a camera view under a dimmed overlay with a clear, centered rounded rectangle, and passes
 * the camera control's photo results on through the page's own event. Each canvas repaint redraws
 * the overlay and copies the rectangle's pixel position and size onto CustomCamera.
 */
using Microsoft.Maui.Controls.Shapes;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Obverio.App.Banca.Views.Controls;
using ZXing;
using ZXing.QrCode;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class FormaMigratoriaCameraPage : ContentPage
{
	public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);

	public event PhotoResultEventHandler OnPhotoResult;

	private bool hasFlash = false;

	public FormaMigratoriaCameraPage()
	{
		InitializeComponent();

		// Subscribed once, so each photo result fires the page event once.
		CustomCamera.OnPhotoResult += result =>
		{
			OnPhotoResult?.Invoke(result);
        };
	}

	private void OnCanvasViewPaintSurface(object? sender, SkiaSharp.Views.Maui.SKPaintSurfaceEventArgs args)
	{
		SKImageInfo info = args.Info;
		SKCanvas canvas = args.Surface.Canvas;

		canvas.Clear();

		using (SKPaint paint = new SKPaint())
		{
			// SrcOut keeps the source only where the destination is empty, so the dim fill lands
			// on the cleared canvas and the later transparent rectangle erases a hole in it.
			paint.BlendMode = SKBlendMode.SrcOut;
			paint.Color = SKColor.Parse("#66000000");

			var canvasHeight = info.Height;

			canvas.DrawRect(0, 0, info.Width, canvasHeight, paint);

			var strokeColor = "#00FFFFFF";

			//// overlay cut out
			paint.Color = SKColor.Parse(strokeColor);

			var ellipseWidth = 900;
			var ellipseHeigth = 800;
			var cornerRadius = 60;
			var cornerRadiusY = 60;
			
			// Integer division centers the box. With a 1080x1920 canvas, x = 540 - 450 = 90 and y
			// = 960 - 400 = 560.
			var x = info.Width / 2 - ellipseWidth / 2;
			var y = info.Height / 2 - ellipseHeigth / 2;

			canvas.DrawRoundRect(x, y, ellipseWidth, ellipseHeigth, cornerRadius, cornerRadiusY, paint);

			CustomCamera.PhotoX = x;
			CustomCamera.PhotoY = y;
			CustomCamera.PhotoWidth = ellipseWidth;
			CustomCamera.PhotoHeigth = ellipseHeigth;
		}
	}

    async void SwicthCamerasTapped(object? sender, TappedEventArgs e)
	{
		// Both scale steps are awaited, so the switch starts about 400 ms after the tap.
		await SwitchCameraButton.ScaleTo(0.8, 200);
		await SwitchCameraButton.ScaleTo(1, 200);

        CustomCamera.SwitchCamera();
    }

    async void TakePhoto_OnTapped(object? sender, TappedEventArgs e)
	{
        await CaptureButton.ScaleTo(0.8, 200);
        await CaptureButton.ScaleTo(1, 200);



        CustomCamera.TakePhoto();
    }
}
