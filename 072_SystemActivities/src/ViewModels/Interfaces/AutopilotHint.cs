using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace System.Activities.ViewModels.Interfaces;

/// <summary>
/// A generic concept used to supply any sort of free-form context for Autopilot consumption.
/// The hint received in the request can be introduced to the user as a conversation starter.
/// </summary>
[ExcludeFromCodeCoverage]
public record AutopilotHint
{
    /// <summary>
    /// Kind of the hint, used as an autopilot system input for intent selection.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public AutopilotHintKind Kind { get; init; }

    /// <summary>
    /// The free-form value that represents the hint.
    /// </summary>
    [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string Value { get; init; }
}
