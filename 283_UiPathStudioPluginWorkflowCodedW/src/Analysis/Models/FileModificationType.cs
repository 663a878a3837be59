namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    /// <summary>
    /// Enum representing the different types of modification in files
    /// </summary>
    public enum FileModificationType
    {
        /// <summary>
        /// Values are implicit: Modified is 0 and the default, and reordering changes the numbers.
        /// </summary>
        Modified,
        Opened,
        Renamed
    }
}
