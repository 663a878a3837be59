using System.Collections.Immutable;
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Testing.Mocking;

public sealed class MockInfo
{
    /// <summary>
    /// File path to the mocking file.
    /// </summary>
    public string MockFilePath { get; set; }

    /// <summary>
    /// File path to the loaded workflow.
    /// </summary>
    public string SourceWorkflowPath { get; set; }

    /// <summary>
    /// The hash is left out of serialized JSON; only the two paths are written.
    /// </summary>
    [JsonIgnore]
    public string SourceWorkflowHash { get; set; }

    /// <summary>
    /// mockedFilePath is stored as SourceWorkflowPath.
    /// </summary>
    public MockInfo(string mockFilePath, string mockedFilePath, string sourceWorkflowHash)
    {
        MockFilePath = mockFilePath;
        SourceWorkflowPath = mockedFilePath;
        SourceWorkflowHash = sourceWorkflowHash;
    }
}
