namespace UiPath.LanguageModel.Workflow;

/// <summary>
/// Tells if post-processing stpes are necessary or not.
/// </summary>
public enum BuildMode
{
    /// <summary>
    /// ActivityDefinition skips package dependencies and post-processing.
    /// </summary>
    Normal, // Includes package dependencies and apply post-processing steps
    ActivityDefinition // Only contains variable/argument definitions and expressions
}
