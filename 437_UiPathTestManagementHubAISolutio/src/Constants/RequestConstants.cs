/*
 * Holds the strings used to build LLM gateway requests. SystemRole and UserRole are the chat
 * message role values. Messages and Temperature are keys in the request body. The rest are HTTP
 * header names sent to the gateway.
 */
namespace UiPath.TestManagementHub.AISolutions.Abstractions.Constants
{
    public static class RequestConstants
    {
        public const string SystemRole = "system";
        public const string UserRole = "user";
        public const string Messages = "messages";
        public const string Temperature = "temperature";

        public const string UserIdHeader = "X-UIPATH-LLMGateway-UserId";
        public const string ResponseStreamEnabledHeader = "X-UIPATH-STREAMING-ENABLED";
        public const string TimeoutSecondsHeader = "X-UIPATH-LLMGateway-TimeoutSeconds";
        public const string ResponseRequestedFeatureHeader = "X-UiPath-LlmGateway-RequestedFeature";
    }
}
