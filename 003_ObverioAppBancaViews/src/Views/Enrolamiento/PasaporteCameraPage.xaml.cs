/*
 * Shows a camera view under a dimmed overlay with a clear rounded window, and passes that window's
 * pixel position and size to the camera control each time the overlay repaints. Button taps play a
 * short shrink-and-restore animation, then switch cameras or take a photo. The camera control's
 * photo results are re-raised through the page's own event.
 */
using System.Runtime.CompilerServices;
using Obverio.App.Banca.Views.Controls;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using SkiaSharp;
using SkiaSharp.Views.Maui;

namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class PasaporteCameraPage : ContentPage
{
    public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);

    public event PhotoResultEventHandler? OnPhotoResult;

    public PasaporteCameraPage()
    {
        InitializeComponent();
        // Subscribed once, so each photo result fires the page event once.
        CustomCamera.OnPhotoResult += result =>
        {
            this.OnPhotoResult?.Invoke(result);
        };
    }

    private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
    {
        SKImageInfo imageInfo = args.Info;
        SKCanvas canvas = args.Surface.Canvas;

        canvas.Clear();

        using SKPaint surfacePaint = new();

        // With SrcOut, the first rectangle draws normally on the cleared canvas, and the
        // transparent second shape erases what lies under it, cutting the window.
        surfacePaint.BlendMode = SKBlendMode.SrcOut;

        surfacePaint.Color = SKColor.Parse("#66000000");
        int screenHeight = imageInfo.Height;
        canvas.DrawRect(0, 0, imageInfo.Width, screenHeight, surfacePaint);

        string htmlColor = "#00FFFFFF";

        surfacePaint.Color = SKColor.Parse(htmlColor);
        int width = 900;
        int height = 700;

        int radioSuperior = 60;
        int radioInferior = 60;

        // The fixed 900x700 window is centred. On a 1080x1920 canvas, drawX = 540 - 450 = 90 and
        // drawY = 960 - 350 = 610.
        int drawX = ((imageInfo.Width / 2) - (width / 2));
        int drawY = ((imageInfo.Height / 2) - (height / 2));
        canvas.DrawRoundRect(
            drawX,
            drawY,
            width,
            height,
            radioSuperior,
            radioInferior,
            surfacePaint);

        // These values are reset on every repaint, so they follow the current canvas size.
        this.CustomCamera.PhotoX = drawX;
        this.CustomCamera.PhotoY = drawY;
        this.CustomCamera.PhotoWidth = width;
        this.CustomCamera.PhotoHeigth = height;
    }

    private async void SwicthCamerasTapped(object sender, TappedEventArgs e)
    {
        await SwitchCameraButton.ScaleTo(0.8, 200);
        await SwitchCameraButton.ScaleTo(1, 200);
        CustomCamera.SwitchCamera();
    }

    private async void TakePhoto_OnTapped(object sender, TappedEventArgs e)
    {
        await CaptureButton.ScaleTo(0.8, 200);
        await CaptureButton.ScaleTo(1, 200);
        this.CustomCamera.TakePhoto();
    }
}
