/*
 * Runs a camera page for photographing one side of an ID card, with the label chosen by the
 * constructor's front flag. A SkiaSharp overlay darkens the screen except for a centered rounded
 * window, and each repaint copies that window's bounds into the camera control. Tapping capture
 * makes the control take a photo; its result is re-raised through this page's OnPhotoResult event
 * and shown in Preview.
 */
using System.IO;
using System.Security;
using Obverio.App.Banca.Views.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace Obverio.App.Banca.Views.Views.Enrolamiento
{
    public partial class IneCameraPage : ContentPage
    {
        public event PhotoResultEventHandler OnPhotoResult;

        public IneCameraPage(bool front = true)
        {
            InitializeComponent();

            
            // Passing false labels the page for the reverse side of the card.
            SetText(front);

            showSwitchCamera();

            // Subscribed once, so each photo is handled once.
            CustomCamera.OnPhotoResult += result =>
            {
                // Outside listeners get the result first, then the page shows the captured bytes.
                OnPhotoResult?.Invoke(result);
                Preview.Source = ImageSource.FromStream(() => new MemoryStream(result.Image));
            };
        }

        private void showSwitchCamera()
        {
            // Both branches set the same value, so the button ends up hidden on every platform.
            if (DeviceInfo.Platform.ToString() == DevicePlatform.Android.ToString())
                switchCamera.IsVisible = false;
            else
                switchCamera.IsVisible = false;
        }

        public void SetText(bool front)
        {
            TextIne.Text = front ?  "Frente de la ID" : "Reverso de la ID";
        }

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear();

            using (SKPaint paint = new SKPaint())
            {
                // Fondo semitransparente fuera del rectángulo
                paint.BlendMode = SKBlendMode.SrcOut;
                paint.Color = SKColor.Parse("#66000000"); // negro semitransparente

                int targetHeight = info.Height;

                canvas.DrawRect(0, 0, info.Width, targetHeight, paint);

                // A fully transparent color drawn with SrcOut clears what it covers, so the
                // rounded rectangle below becomes a see-through window in the dark layer.
                paint.Color = SKColor.Parse("#00FFFFFF");

                // Dimensiones del rectángulo
                int rectWidth = 900;
                int rectHeight = 600;
                int rectRadius = 60;
                int rectMargin = 25;

                int maxAllowedWidth = info.Width - (rectMargin * 2);
                // On a narrow canvas the window shrinks to keep its 3:2 shape. For a width of 800,
                // it becomes 750 wide and 500 high.
                if (rectWidth > maxAllowedWidth)
                {
                    int originalRectWidth = rectWidth;
                    rectWidth = info.Width - (rectMargin * 2);
                    float rectWidthRatio = (float)rectWidth / originalRectWidth;
                    rectHeight = (int)(rectHeight * rectWidthRatio);
                }

                // Centrar el rectángulo
                int rectLeft = (info.Width / 2) - (rectWidth / 2);
                // Centering the 750×500 window on an 800×1600 canvas gives a left of 25 and a top
                // of 550.
                int rectTop = (info.Height / 2) - (rectHeight / 2);

                canvas.DrawRoundRect(rectLeft, rectTop, rectWidth, rectHeight, rectRadius, rectRadius, paint);

                // Update camera preview position
                CustomCamera.PhotoX = rectLeft;
                CustomCamera.PhotoY = rectTop;
                CustomCamera.PhotoWidth = rectWidth;
                CustomCamera.PhotoHeigth = rectHeight;
            }
        }

        async void SwicthCamerasTapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
        {
            // Both scale animations finish, about 400 ms in total, before the cameras switch.
            await SwitchCameraButton.ScaleTo(0.8, 200);
            await SwitchCameraButton.ScaleTo(1, 200);
            CustomCamera.SwitchCamera();
        }

        async void TakePhoto_OnTapped(System.Object sender, Microsoft.Maui.Controls.TappedEventArgs e)
        {
            await CaptureButton.ScaleTo(0.8, 200);
            await CaptureButton.ScaleTo(1, 200);
            
            // The result arrives later through the handler subscribed in the constructor.
            CustomCamera.TakePhoto();
        }

        public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);
    }
}
