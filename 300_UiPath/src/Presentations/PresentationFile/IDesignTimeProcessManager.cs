namespace UiPath.Presentations.PresentationFile
{
    /// <summary>
    /// The design-time access to the running presentation application.
    /// </summary>
    public interface IDesignTimeProcessManager
    {
        Microsoft.Office.Interop.PowerPoint.Presentation GetIfPresentationOpen(string filePath);
        Microsoft.Office.Interop.PowerPoint.Presentation OpenPresentation(string filePath);
    }
}
