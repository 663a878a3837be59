using UiPath.Orchestrator.AutomationSolutions.Core.Resources.Metadata.V1;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services;

/// <summary>
/// Reads the files of a solution archive.
/// </summary>
public interface ISolutionResourceSerializer
{
    /// <summary>
    /// Deserializes the contents of the metadata.json file; throws a bad request when it is
    /// missing or malformed.
    /// </summary>
    SolutionMetadataDto DeserializeMetadata(string metadataJson);
}
