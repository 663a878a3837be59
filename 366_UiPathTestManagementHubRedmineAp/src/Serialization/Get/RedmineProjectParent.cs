/*
 * Maps a response whose top-level "project" object holds one project.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Get;

public class RedmineProjectParent
{
    [JsonProperty]
    public RedmineProject Project { get; set; }
}
