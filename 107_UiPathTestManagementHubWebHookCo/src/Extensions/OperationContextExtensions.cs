/*
 * Lets the webhook secret and authentication header type travel in an OperationContext's
 * ContextData under two fixed keys. The setters write the value and return the same context for
 * chaining. The getters read it back and fall back to null or WebHookAuthenticationHeader.None
 * when the context is null or the key was never set.
 */
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebHook.Connector.Domain;

namespace UiPath.TestManagementHub.WebHook.Connector.Extensions
{
    public static class OperationContextExtensions
    {
        /// <summary>
        /// Setter and getter share these keys; changing either string stops reads from finding
        /// values written under the old key.
        /// </summary>
        public const string WebHookApiSecretKey = "webHookSecret";
        public const string WebHookAuthenticationHeaderTypeKey = "webHookAuthenticationHeaderType";

        public static OperationContext WithWebHookSecret(this OperationContext context, string webHookSecret)
        {
            if (context == null)
                return null;
            context.ContextData[WebHookApiSecretKey] = webHookSecret;
            return context;
        }

        public static string WebHookSecret(this OperationContext context)
        {
            if (context == null)
                return null;
            // The cast assumes the entry was written by WithWebHookSecret; a non-string value
            // stored under this key makes it throw.
            return context.ContextData.TryGetValue(WebHookApiSecretKey, out var webHookSecret)
                ? (string)webHookSecret
                : null;
        }

        public static OperationContext WithWebHookAuthenticationHeaderType(this OperationContext context,
            WebHookAuthenticationHeader webHookAuthenticationHeaderType)
        {
            if (context == null)
                return null;
            context.ContextData[WebHookAuthenticationHeaderTypeKey] = webHookAuthenticationHeaderType;
            return context;
        }

        public static WebHookAuthenticationHeader WebHookAuthenticationHeaderType(this OperationContext context)
        {
            if (context == null)
                return WebHookAuthenticationHeader.None;
            // Unboxes the stored enum; any other boxed type under this key throws
            // InvalidCastException.
            return context.ContextData.TryGetValue(WebHookAuthenticationHeaderTypeKey, out var webHookAuthenticationHeaderType)
                ? (WebHookAuthenticationHeader)webHookAuthenticationHeaderType
                : WebHookAuthenticationHeader.None;
        }
    }
}
