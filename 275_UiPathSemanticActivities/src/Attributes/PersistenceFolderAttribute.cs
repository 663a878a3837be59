namespace UiPath.Semantic.Activities.Attributes;

/// <summary>
/// Marks the annotated field as persistent within a certain base folder and subfolder.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
internal class PersistenceFolderAttribute : Attribute
{
    /// <summary>
    /// Folder is the subfolder under the chosen base; the base decides whether it is shared between
    /// solutions.
    /// </summary>
    public PersistenceFolderAttribute(string folder, PersistenceBaseFolder baseFolder)
    {
        Folder = folder;
        BaseFolder = baseFolder;
    }

    /// <summary>
    /// Gets the  folder location of the persistent class.
    /// </summary>
    public string Folder { get; }

    /// <summary>
    /// Gets the base folder of the persistent class.
    /// </summary>
    public PersistenceBaseFolder BaseFolder { get; }
}
