namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Detection data read from a file's pages (rather than from a screen), whose images are scaled from the pages.
    /// </summary>
    internal interface IFileBasedDetectionData : IDetectionData
    {
    }
}
