namespace UiPath.Platform.Partition.Move.Workflow.Dto;

/// <summary>
/// Move properties of this unit, keyed by property name; secret values are encrypted.
/// </summary>
public class PropertiesResponse
{
    public IDictionary<string, string> Properties { get; set; }
}
