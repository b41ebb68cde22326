namespace Obverio.App.Banca.Views.Views.Controls;

/// <summary>
/// What the face camera waits for before it takes the photo. Unknown is first so that it is the
/// default value.
/// </summary>
public enum FaceDetectionMode
{
    Unknown,
    Face,
    LeftEyeClosed,
    RightEyeClosed,
    BlinkEyes,
    LookingLeft,
    LookingRight
}

/// <summary>
/// Why the camera could not start.
/// </summary>
public enum CancelReason
{
    PermissionNotGranted,
    NoCameraAvailable
}
