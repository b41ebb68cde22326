namespace Obverio.App.Banca.Views.Helpers;

/// <summary>
/// Carries the PNG bytes of a page drawn by ContentPageBase.OnDrawBitmap.
/// </summary>
public class ViewToImageEventArgs : EventArgs
{
    public byte[] ImageTransfer { get; set; }
}
