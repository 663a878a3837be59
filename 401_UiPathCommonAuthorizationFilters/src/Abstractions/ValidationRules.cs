using System;
using System.Text.Json;

namespace UiPath.Common.Authorization.Abstractions;

/// <summary>
/// Where the request's partition is read from, as JSON: <c>{"Type": "routingHeader"}</c>.
/// </summary>
public class PartitionValidationRule
{
    public const string RoutingHeaderType = "routingHeader";

    public string Type { get; set; }

    public static PartitionValidationRule Parse(string json)
    {
        var rule = JsonSerializer.Deserialize<PartitionValidationRule>(json, RuleJson.Options);
        if (!string.Equals(rule?.Type, RoutingHeaderType, StringComparison.OrdinalIgnoreCase))
        {
            throw new ArgumentException($"Unknown partition validation type '{rule?.Type}'.", nameof(json));
        }

        return rule;
    }
}

/// <summary>
/// The scopes of which the token must hold one, as JSON: <c>{"ScopeNames": ["a", "b"]}</c>.
/// </summary>
public class ScopeValidationRule
{
    public string[] ScopeNames { get; set; } = Array.Empty<string>();

    public static ScopeValidationRule Parse(string json) => JsonSerializer.Deserialize<ScopeValidationRule>(json, RuleJson.Options);
}

/// <summary>
/// The groups of which the user must be a member of one, as JSON: <c>{"Values": ["g"]}</c>.
/// </summary>
public class GroupValidationRule
{
    public string[] Values { get; set; } = Array.Empty<string>();

    public static GroupValidationRule Parse(string json) => JsonSerializer.Deserialize<GroupValidationRule>(json, RuleJson.Options);
}

internal static class RuleJson
{
    public static readonly JsonSerializerOptions Options = new() { PropertyNameCaseInsensitive = true };
}
