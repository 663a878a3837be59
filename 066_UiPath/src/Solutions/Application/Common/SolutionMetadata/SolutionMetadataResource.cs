/*
 * Wraps a metadata DTO in an envelope of API version, kind and spec. All three are JsonRequired,
 * so deserializing JSON that lacks any of them fails.
 */
using System.Text.Json.Serialization;

namespace UiPath.Solutions.Application.Common.SolutionMetadata;

public class SolutionMetadataResource<TSolutionMetadata>(TSolutionMetadata spec)
    where TSolutionMetadata : SolutionMetadataBaseDto
{
    [JsonRequired]
    public string ApiVersion { get; set; } = "solutions.uipath.com/v1";

    [JsonRequired]
    public string Kind { get; set; } = "Metadata";

    [JsonRequired]
    public TSolutionMetadata Spec { get; set; } = spec;
}
