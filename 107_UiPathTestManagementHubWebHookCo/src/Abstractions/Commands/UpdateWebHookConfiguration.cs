/*
 * Describes an edit to an existing webhook connection, serialized with the JSON keys defined in
 * WebHookConnectorConstants. Unlike the create command, it carries no event types or token. Its
 * switches are YesNoChoice values rather than bools.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.WebHook.Connector.Domain;

namespace UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;

public class UpdateWebHookConfiguration : CommandBase
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty(WebHookConnectorConstants.PayloadUrl)]
    public string PayloadUrl { get; set; }

    /// <summary>
    /// StringEnumConverter writes and reads the enum by name, so this travels as "Yes" or "No"
    /// rather than 1 or 0.
    /// </summary>
    [JsonProperty(WebHookConnectorConstants.AllowInsecureSsl)]
    [JsonConverter(typeof(StringEnumConverter))]
    public YesNoChoice AllowInsecureSsl { get; set; }

    [JsonProperty(WebHookConnectorConstants.SupportsDefectStats)]
    [JsonConverter(typeof(StringEnumConverter))]
    public YesNoChoice SupportsDefectStats { get; set; }

    [JsonProperty(WebHookConnectorConstants.Secret)]
    public string Secret { get; set; }

    [JsonProperty(WebHookConnectorConstants.AuthenticationHeaderType)]
    [JsonConverter(typeof(StringEnumConverter))]
    public WebHookAuthenticationHeader AuthenticationHeaderType { get; set; }
}
