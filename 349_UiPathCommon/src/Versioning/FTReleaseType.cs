/*
 * Four release types: fast-track and regular, each with a preview form.
 */
namespace UiPath.Common.Versioning
{
    public enum FTReleaseType
    {
        FastTrackPreview = 0,
        FastTrack = 1,
        ReleasePreview = 2,
        Release = 3,
    }
}
