/*
 * Describes a filter to create by pairing a raw JSON filter expression with its FilterType.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class CreateObjectFilterRequest
{
    /// <summary>
    /// This is kept as a JToken so that any JSON shape, whether object, array or scalar, passes
    /// through without being parsed.
    /// </summary>
    [JsonProperty("filterExpression")]
    public JToken FilterExpression { get; set; }

    [JsonProperty("filterType")]
    public FilterType FilterType { get; set; }
}
