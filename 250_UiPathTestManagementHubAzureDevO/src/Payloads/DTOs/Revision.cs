/*
 * Work item snapshot with id, revision number and string-typed fields, nested under the resource's
 * revision key.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class Revision
{
    [JsonProperty("id")]
    public long Id { get; set; }

    [JsonProperty("rev")]
    public long Rev { get; set; }

    [JsonProperty("fields")]
    public RevisionFields Fields { get; set; }
}
