/*
 * Relays face-capture outcomes from callers to subscribers: each public method raises one matching
 * event, and a call with no subscribers does nothing. Mode is the only stored state; it starts as
 * Unknown and is replaced by SetFaceDetectionMode.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;

namespace Obverio.App.Banca.Views.Views.Controls;

public class FaceCameraPage : ContentView
{
    public FaceDetectionMode Mode;

    /// <summary>
    /// Handlers get only the event args, with no sender, unlike the finish and mode-change events.
    /// </summary>
    public event FaceResultEventHandler OnFaceDetectionResult;
    public event CancelEventHandler OnCancel;

    public event EventHandler OnSetFaceDetectionMode;

    public event EventHandler OnFinish;

    public FaceCameraPage()
    {
        Mode = FaceDetectionMode.Unknown;
    }

    public void SetFaceResult(byte[] image, FaceDetectionMode mode)
    {
        // This path always reports Success as true, and the image array is handed on as given.
        OnFaceDetectionResult?.Invoke(new FaceResultEventArgs(image, mode));
    }

    public void SetFaceDetectionMode(FaceDetectionMode mode)
    {
        // Set before raising so that handlers reading Mode see the new value.
        Mode = mode;
        OnSetFaceDetectionMode?.Invoke(this, EventArgs.Empty);
    }

    public void Finish()
    {
        OnFinish?.Invoke(this, EventArgs.Empty);
    }

    public void Cancel(CancelReason reason)
    {
        OnCancel?.Invoke(new CancelEventArgs(reason));
    }

    public delegate void FaceResultEventHandler(FaceResultEventArgs result);
    public delegate void CancelEventHandler(CancelEventArgs result);
}

public class FaceResultEventArgs : EventArgs
{
    public byte[] Image { get; private set; }
    public bool Success { get; private set; }
    public FaceDetectionMode Mode { get; private set; }

    /// <summary>
    /// The only way to get Success false; Image stays null.
    /// </summary>
    public FaceResultEventArgs()
    {
        Success = false;
    }

    public FaceResultEventArgs(byte[] image, FaceDetectionMode mode)
    {
        this.Success = true;
        this.Image = image;
        this.Mode = mode;
    }
}

public class CancelEventArgs : EventArgs
{
    public CancelReason Reason { get; set; }

    public CancelEventArgs(CancelReason reason)
    {
        this.Reason = reason;
    }
}
