/*
 * Shared names for the webhook connector: an authorization policy, the connector type, and keys
 * for configuration fields.
 */
namespace UiPath.TestManagementHub.WebHook.Connector;

public static class WebHookConnectorConstants
{
    public const string ValidTokenPolicy = "WebHookTokenValid";
    public const string ConnectorType = "WebHook";
    /// <summary>
    /// Used as JSON property names by UpdateWebHookConfiguration, so renaming one changes the
    /// serialized format.
    /// </summary>
    public const string PayloadUrl = "payloadUrl";
    public const string AllowInsecureSsl = "allowInsecureSsl";
    public const string SupportsDefectStats = "supportsDefectStats";
    public const string Secret = "secret";
    public const string AuthenticationHeaderType = "authenticationHeaderType";
    public const string EventTypes = "eventTypes";
    public const string ApiKey = "apiKey";
}
