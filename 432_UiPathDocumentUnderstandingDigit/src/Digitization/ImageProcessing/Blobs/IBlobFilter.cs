/*
 * Predicate that decides whether a Blob survives filtering.
 */
namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.ImageProcessing.Blobs
{
    internal interface IBlobFilter
    {
        bool ShouldKeep(Blob blob);
    }
}
