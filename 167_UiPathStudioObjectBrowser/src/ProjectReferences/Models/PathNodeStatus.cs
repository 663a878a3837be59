namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// The validity of the object references under a folder or workflow.
    /// </summary>
    public enum PathNodeStatus
    {
        AllValid,
        SomeValid,
    }
}
