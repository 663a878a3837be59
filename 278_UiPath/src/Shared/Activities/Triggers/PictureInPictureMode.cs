/*
 * Three modes: Main, which is the default value zero, and two picture-in-picture values.
 */
namespace UiPath.Shared.Activities.Triggers
{
    public enum PictureInPictureMode
    {
        Main,
        PictureInPictureSession,
        PictureInPictureDesktop,
    }

}
