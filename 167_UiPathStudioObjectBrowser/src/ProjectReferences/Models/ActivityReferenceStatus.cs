namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models
{
    /// <summary>
    /// The validity of an activity's object references, or, without a verdict on them, that it has content to add.
    /// </summary>
    public enum ActivityReferenceStatus
    {
        AllValid,
        AllMissing,
        ContentAvailable,
    }

    /// <summary>
    /// Whether an activity's object reference resolves to an object of the libraries.
    /// </summary>
    public enum ActivityObjectReferenceStatus
    {
        Valid,
        Missing,
        /// <summary>The activity has no object selected.</summary>
        Empty,
    }
}
