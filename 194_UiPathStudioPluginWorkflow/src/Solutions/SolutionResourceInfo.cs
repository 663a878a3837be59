/*
 * JSON model pairing the solution's own resources with folders of available resources; null
 * arguments stay null, unlike in Folder and Resource.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Solutions;

public class SolutionResourceInfo
{
    public SolutionResourceInfo(Resource[] solutionResources, Folder[] availableResources)
    {
        AvailableResources = availableResources;
        SolutionResources = solutionResources;
    }

    [JsonProperty("availableResources")] 
    public Folder[] AvailableResources { get; }

    [JsonProperty("solutionResources")] 
    public Resource[] SolutionResources { get; }
}
