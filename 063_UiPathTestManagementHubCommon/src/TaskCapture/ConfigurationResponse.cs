/*
 * Newtonsoft.Json models for a configuration payload. ConfigurationResponse carries a token, base
 * URL, mode, auth type and nested ExtraInfo and AuthInfo objects. AuthInfo groups the publish and
 * download endpoints, text placeholders, license, service and UI settings, and it reuses the same
 * ExtraInfo type. Each property is bound to the key in its attribute, so the JSON keys keep their
 * mixed styles (access_token, baseUrl, userid, allow-decisions-branching) even if a C# property is
 * renamed.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Common.TaskCapture;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class ConfigurationResponse
{
    [JsonProperty("access_token")]
    public string? AccessToken { get; set; }

    [JsonProperty("baseUrl")]
    public string? BaseUrl { get; set; }

    [JsonProperty("mode")]
    public string? Mode { get; set; }

    [JsonProperty("extraInfo")]
    public ExtraInfo? ExtraInfo { get; set; }

    [JsonProperty("authType")]
    public string? AuthType { get; set; }

    [JsonProperty("authInfo")]
    public AuthInfo? AuthInfo { get; set; }
}

public class UiConfigs
{
    [JsonProperty("diagram")]
    public Diagram Diagram { get; set; }
}

public class Diagram
{
    /// <summary>
    /// The hyphenated key can only be bound through the attribute, because no C# name could match
    /// it; a missing key leaves the value false.
    /// </summary>
    [JsonProperty("allow-decisions-branching")]
    public bool AllowDecisionsBranching { get; set; }
}

public class ExtraInfo
{
    [JsonProperty("userid")]
    public Guid? UserId { get; set; }

    /// <summary>
    /// Unlike UserId, these Guids are not nullable, so an absent key cannot be told apart from a
    /// default value.
    /// </summary>
    [JsonProperty("objectid")]
    public Guid ObjectId { get; set; }

    [JsonProperty("correlationid")]
    public Guid CorrelationId { get; set; }

    /// <summary>
    /// ObjectType is read and written as the enum member's name through StringEnumConverter, not as
    /// its number.
    /// </summary>
    [JsonProperty("objecttype")]
    [JsonConverter(typeof(StringEnumConverter))]
    public ObjectType ObjectType { get; set; }

    [JsonProperty("mode")]
    public string? Mode { get; set; }

    [JsonProperty("location")]
    public string? Location { get; set; }
}

public class AuthInfo
{
    [JsonProperty("publish")]
    public Publish? Publish { get; set; }

    [JsonProperty("download")]
    public Download? Download { get; set; }

    [JsonProperty("placeholders")]
    public Placeholders? Placeholders { get; set; }

    [JsonProperty("extraInfo")]
    public ExtraInfo? ExtraInfo { get; set; }

    [JsonProperty("licenseInfo")]
    public LicenseInfo? LicenseInfo { get; set; }

    [JsonProperty("serviceInfo")]
    public ServiceInfo? ServiceInfo { get; set; }

    [JsonProperty("uiConfigs")]
    public UiConfigs? UiConfigs { get; set; }
}

public class Publish
{
    [JsonProperty("endpoint")]
    public string? Endpoint { get; set; }

    [JsonProperty("approach")]
    public string? Approach { get; set; }

    /// <summary>
    /// A missing encodeHeaders key leaves this false.
    /// </summary>
    [JsonProperty("encodeHeaders")]
    public bool EncodeHeaders { get; set; }
}

public class Download
{
    [JsonProperty("endpoint")]
    public string Endpoint { get; set; }

    [JsonProperty("approach")]
    public string Approach { get; set; }
}

public class Placeholders
{
    [JsonProperty("author")]
    public string? Author { get; set; }

    [JsonProperty("title")]
    public string? Title { get; set; }

    [JsonProperty("description")]
    public string? Description { get; set; }
}

public class LicenseInfo
{
    [JsonProperty("licenseStatus")]
    public string? LicenseStatus { get; set; }

    /// <summary>
    /// Stored as a plain long, so a missing endDate key leaves 0.
    /// </summary>
    [JsonProperty("endDate")]
    public long EndDate { get; set; }

    [JsonProperty("subscriptionCode")]
    public string? SubscriptionCode { get; set; }
}

public class ServiceInfo
{
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("productName")]
    public string? ProductName { get; set; }
}
