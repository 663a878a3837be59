/*
 * Maps a tracker's numeric id and display name from JSON.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Get;

public class RedmineTracker
{
    [JsonProperty]
    public int Id { get; set; }

    [JsonProperty]
    public string Name { get; set; }
}
