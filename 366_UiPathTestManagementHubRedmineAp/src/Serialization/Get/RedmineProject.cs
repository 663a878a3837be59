/*
 * Maps a Redmine project: numeric id, text identifier and its trackers, which stay null when the
 * JSON omits them.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Get;

public class RedmineProject
{
    [JsonProperty]
    public int Id { get; set; }

    [JsonProperty]
    public string Identifier { get; set; }

    [JsonProperty]
    public IEnumerable<RedmineTracker> Trackers { get; set; }
}
