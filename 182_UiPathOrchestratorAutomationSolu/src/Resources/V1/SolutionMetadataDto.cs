/*
 * Identity and version of a solution, along with a list of key/value tags.
 */
namespace UiPath.Orchestrator.AutomationSolutions.Resources.V1;

public class SolutionMetadataDto
{
    public string SolutionVersion { get; set; }
    public Guid SolutionKey { get; set; }
    public string SolutionName { get; set; }
    /// <summary>
    /// Starts as an empty list so that callers can add tags without a null check.
    /// </summary>
    public List<MetadataTag> Tags { get; set; } = new();
}

public class MetadataTag
{
    public string Key { get; set; }
    public string Value { get; set; }
}
