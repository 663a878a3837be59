using System;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources.Metadata.V1;

/// <summary>
/// The metadata file of a solution archive.
/// </summary>
public class SolutionMetadataDto
{
    public Guid SolutionKey { get; set; }

    public string SolutionName { get; set; }

    public string SolutionVersion { get; set; }
}
