namespace UiPath.Orchestrator.AutomationSolutions.Core.Dtos;

/// <summary>
/// The raw text of a solution archive's files; nothing is parsed here.
/// </summary>
public class SolutionArchive
{
    /// <summary>
    /// resources.json file contents
    /// </summary>
    public string ResourcesJson { get; set; }

    /// <summary>
    /// metadata.json file contents
    /// </summary>
    public string MetadataJson { get; set; }
}
