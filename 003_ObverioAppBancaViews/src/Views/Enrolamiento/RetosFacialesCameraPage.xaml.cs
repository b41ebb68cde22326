/*
 * Runs a face-capture sequence of liveness challenges and draws a framing overlay over the camera
 * view. The camera control reports each detection with an image; that image is stored and the next
 * challenge is chosen, until the remaining-count reaches zero. The camera is then finished and
 * every collected photo is passed out through OnRetosFacialesResult. Camera cancellation shows a
 * message and closes the modal page.
 */
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Obverio.App.Banca.Views.Views.Controls;
using Microsoft.Maui.Controls;


namespace Obverio.App.Banca.Views.Views.Enrolamiento;

public partial class RetosFacialesCameraPage : ContentPage
{
    /// <summary>
    /// Counts the photos still to collect. Each detection result decrements it, and the sequence
    /// ends when it reaches zero.
    /// </summary>
    private int _numRetosRestantes = 4;

    /// <summary>
    /// Pool of detection modes not yet used. Each mode is removed once set, so no challenge repeats
    /// within a session.
    /// </summary>
    private List<FaceDetectionMode> _faceDetectionModes;

    private List<byte[]> _photosList;

    public event RetosFacialesResultEventHandler OnRetosFacialesResult;

    public class RetosFacialesResultEventArgs : EventArgs
    {
        public List<byte[]> Fotos { get; set; }

        public RetosFacialesResultEventArgs(List<byte[]> fotos)
        {
            Fotos = fotos;
        }
    }


    public delegate void RetosFacialesResultEventHandler(RetosFacialesResultEventArgs result);

	public RetosFacialesCameraPage()
	{

        // With 4, the first result comes from the plain Face mode, and three random challenges
        // follow. With 3, two random challenges follow.
        if(App.IsOnboarding)
            _numRetosRestantes = 4;
        else
            _numRetosRestantes = 3;

		InitializeComponent();


        _photosList = new List<byte[]>();

         _faceDetectionModes = Enum.GetValues(typeof(FaceDetectionMode)).Cast<FaceDetectionMode>().ToList();

        FaceCamera.OnCancel += async (args) =>
        {
            switch (args.Reason)
            {
                case CancelReason.PermissionNotGranted:
                    {
                        await DisplayAlert("Información", "No se dieron permisos para acceder a la cámara.", "Ok");
                        await Shell.Current.Navigation.PopModalAsync();
                        break;
                    }
                case CancelReason.NoCameraAvailable:
                    {
                        await DisplayAlert("Información", "El dispositivo no tiene ninguna cámara disponible.", "Ok");
                        await Shell.Current.Navigation.PopModalAsync();
                        break;
                    }
            }
        };

        // The image is stored before SetNewReto runs, so the final photo is already in the list
        // when the result event is raised.
        FaceCamera.OnFaceDetectionResult += (result) =>
          {
              _photosList.Add(result.Image);

              this.SetNewReto();
              
          };

        this.Init();

    }

    /// <summary>
    /// The three-second pause gives the user time to frame their face before detection starts.
    /// Unknown and Face are both taken out of the pool, so later random picks come only from the
    /// remaining challenge modes.
    /// </summary>
    async Task Init()
    {
        RetoDescription.Text = "Coloca tu rostro frente a la cámara";
        await Task.Delay(3000);

        var defaultMode = _faceDetectionModes.FirstOrDefault(x => x ==FaceDetectionMode.Unknown);
        _faceDetectionModes.Remove(defaultMode);

        var initialMode = _faceDetectionModes.FirstOrDefault(x => x == FaceDetectionMode.Face);
        FaceCamera.SetFaceDetectionMode(initialMode);
        _faceDetectionModes.Remove(initialMode);

    }

    async Task SetNewReto()
    {
        _numRetosRestantes--;

        // Zero is reached after exactly the initial count of detection results.
        if(_numRetosRestantes == 0)
        {
           
            FaceCamera.Finish();

            // The short delay comes after Finish and before handing the photo list to subscribers.
            await Task.Delay(600);

            OnRetosFacialesResult?.Invoke(new RetosFacialesResultEventArgs(_photosList));

        }
        else
        {

            // Generar un índice aleatorio
            int index = new Random().Next(_faceDetectionModes.Count);

            // Obtener el elemento en ese índice
            var reto = _faceDetectionModes[index];

            // Only these modes get an instruction text. Any other mode left in the pool keeps the
            // previous text.
            switch (reto)
            {
                case FaceDetectionMode.LeftEyeClosed:
                    this.RetoDescription.Text = "Cierra tu ojo izquierdo";
                    break;
                case FaceDetectionMode.RightEyeClosed:
                    this.RetoDescription.Text = "Cierra tu ojo derecho";
                    break;
                case FaceDetectionMode.BlinkEyes:
                    this.RetoDescription.Text = "Cierra ambos ojos";
                    break;
                case FaceDetectionMode.LookingLeft:
                    this.RetoDescription.Text = "Gira tu rostro hacia la izquierda";
                    break;
                case FaceDetectionMode.LookingRight:
                    this.RetoDescription.Text = "Gira tu rostro hacia la derecha";
                    break;
            }

            // The instruction is shown 600 ms before the camera switches to the new mode, giving
            // the user time to read it.
            await Task.Delay(600);

            FaceCamera.SetFaceDetectionMode(reto);
            _faceDetectionModes.Remove(reto);
        }
    }

    void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
    {

        SKImageInfo info = args.Info;
        SKSurface surface = args.Surface;
        SKCanvas canvas = surface.Canvas;

        canvas.Clear();
        using (SKPaint paint = new SKPaint())
        {

            // The canvas is cleared to transparent, so SrcOut first fills the whole surface with
            // translucent black. The later drawing with a zero-alpha colour under SrcOut then
            // produces zero alpha there, which cuts a clear window in the overlay.
            paint.BlendMode = SKBlendMode.SrcOut;
            paint.Color = SKColor.Parse("#66000000");
            int height = info.Height;
         
            canvas.DrawRect(0, 0, info.Width, height, paint);

            var hexColor = "#00FFFFFF";

            paint.Color = SKColor.Parse(hexColor);

            // The window is a square five-sixths of the width across, using integer division. For
            // example, a width of 1000 gives 166*5 = 830 and x = 500 - 415 = 85.
            int w = info.Width / 6 * 5;
            int h = info.Width / 6 * 5;
            int rx = 60;
            int ry = 60;

            int x = info.Width / 2 - w / 2;

            int y = info.Height / 2 - h / 2;
       
            canvas.DrawRoundRect(x, y, w, h, rx, ry, paint);

        }

    }

    /// <summary>
    /// The camera is finished here as well, so leaving the page by any route stops it.
    /// </summary>
    protected override void OnDisappearing()
    {
        FaceCamera.Finish();

        base.OnDisappearing();
    }

}
