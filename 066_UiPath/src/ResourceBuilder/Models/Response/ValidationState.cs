/*
 * Validation problem with a required severity and type, both serialized as enum names rather than
 * numbers, and a message that defaults to empty.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using UiPath.ResourceBuilder.Models.Enums;

namespace UiPath.ResourceBuilder.Models.Response;

public class ValidationState
{
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public required ErrorSeverity ErrorSeverity { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public required ErrorType ErrorType { get; set; }

    public string ErrorMessage { get; set; } = string.Empty;
}
