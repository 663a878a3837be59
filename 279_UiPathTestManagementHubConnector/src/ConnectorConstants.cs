/*
 * Shared names used by connectors: the route key read by the token authentication handler, an API
 * key name, and an inline base64 GIF data URI.
 */
namespace UiPath.TestManagementHub.Connectors.ConnectorContract;

public static class ConnectorConstants
{
    public const string TOKEN = "token";
    public const string ApiKey = "apiKey";
    public const string TransparentIcon = "data:image/gif;base64,R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7";
}
