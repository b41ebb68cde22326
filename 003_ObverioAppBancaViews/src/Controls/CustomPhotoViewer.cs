/*
 * Relays camera commands and capture results through events. Calling SwitchFlash, SwitchCamera or
 * TakePhoto raises the matching event for any subscriber. The capture side reports back through
 * SetPhotoResult or Cancel, which raise OnPhotoResult. Each successful result carries this view's
 * Id so that a subscriber can tell the instances apart.
 */
namespace Obverio.App.Banca.Views.Controls;

public class CustomCameraPage : ContentView
{
    public int Id;
    public int Camera;
    public int PhotoX;
    public int PhotoY;
    public int PhotoWidth;
    public int PhotoHeigth;

    public CustomCameraPage()
    {
        Id = 0;
        Camera = 0;
    }

    public CustomCameraPage(int id, int camera)
    {
        Id = id;
        Camera = camera;
    }

    public delegate void PhotoResultEventHandler(PhotoResultEventArgs result);
    public event PhotoResultEventHandler OnPhotoResult;
    public event EventHandler OnSwitchFlash;
    public event EventHandler OnSwitchCamera;
    public event EventHandler OnTakePhoto;

    /// <summary>
    /// Width and height default to -1 and are passed on unchanged, so -1 means no size was given.
    /// With no subscriber, the image is dropped.
    /// </summary>
    public void SetPhotoResult(byte[] image, int width = -1, int height = -1)
    {
        OnPhotoResult?.Invoke(new PhotoResultEventArgs(image, width, height, Id));
    }

    public void Cancel()
    {
        // The parameterless args give Success false, a null Image and Id 0, not this view's Id.
        OnPhotoResult?.Invoke(new PhotoResultEventArgs());
    }

    public void SwitchFlash()
    {
        OnSwitchFlash?.Invoke(this, EventArgs.Empty);
    }

    public void SwitchCamera()
    {
        OnSwitchCamera?.Invoke(this, EventArgs.Empty);
    }

    public void TakePhoto()
    {
        OnTakePhoto?.Invoke(this, EventArgs.Empty);
    }
}


public class PhotoResultEventArgs : EventArgs
{
    public PhotoResultEventArgs()
    {
        Success = false;
    }

    public PhotoResultEventArgs(byte[] image, int width, int height, int id)
    {
        Success = true;
        Image = image;
        Width = width;
        Height = height;
        Id = id;
    }

    public byte[] Image { get; private set; }
    public int Width { get; private set; }
    public int Height { get; private set; }
    public bool Success { get; private set; }
    public int Id { get; private set; }
}
