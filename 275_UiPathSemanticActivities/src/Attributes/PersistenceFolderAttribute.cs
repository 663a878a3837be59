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

// Another version's enum (Solution, Common): this version's PersistenceBaseFolder (Root, Debug, Cache) stands in PersistenceBaseFolder.cs.
#if DOM_OTHER_VERSION
/// <summary>
/// Available base folders for the <see cref="PersistenceFolderAttribute"/>.
/// </summary>
internal enum PersistenceBaseFolder
{
    /// <summary>
    /// A specific folder in the sandboxed environment used by the current solution.
    /// </summary>
    Solution,

    /// <summary>
    /// A persistence folder that is available for all the solutions.
    /// </summary>
    Common,
}
#endif
