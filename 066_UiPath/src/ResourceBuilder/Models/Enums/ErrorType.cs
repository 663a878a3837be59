using System.Text.Json.Serialization;

namespace UiPath.ResourceBuilder.Models.Enums;

/// <summary>
/// Serialized by name, so renaming a member changes the error payload clients read.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter))]
public enum ErrorType
{
    /// <summary>
    /// Represents a missing resource reference error.
    /// </summary>
    MissingResource,

    /// <summary>
    /// Represents a missing test configuration error.
    /// </summary>
    MissingTestConfiguration
}
