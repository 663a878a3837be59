/*
 * Builds binding and resource key strings for connection-service activities by joining parts with
 * dots, some under fixed prefixes: Connection, EventTrigger or Property.
 */
using System.Activities;
using System.Linq;

using UiPath.Shared.Activities.ConnectionService.Contracts;

namespace UiPath.Shared.Activities.ConnectionService
{
    internal static class ConnectionBindingsHelpers
    {
        /// <summary>
        /// For example, ("mail", "inbox") gives "mail.inbox". A null or empty connector type gives
        /// just "inbox", and two empty inputs give an empty string.
        /// </summary>
        public static string GenerateConnectionBindingsKeyForPublishing(string connectorType, string userBindingKey)
        {
            var keys = new[] { connectorType, userBindingKey };

            // Exclude null or empty strings
            return string.Join(".", keys.Where(p => !string.IsNullOrEmpty(p)));
        }

        public static string GetActivityResourceKey<T>(T activity) where T : Activity, IConnectionServiceActivity
        {
            // Joins the literal value of ConnectionId with the display name, for example "abc.Send
            // Mail". Unlike the publishing key, empty parts are not dropped here.
            return activity.ConnectionId.GetArgumentLiteralValue() + "." + activity.DisplayName;
        }

        public static string GetActivityResourceKey<T>(T activity, string subKey) where T : Activity, IConnectionServiceActivity
        {
            return $"{activity.ConnectionId.GetArgumentLiteralValue()}.{activity.DisplayName}.{subKey}";
        }

        public static string GetRuntimeConnectionBindingKey(string bindingKey) => "Connection." + bindingKey;

        public static string GetRuntimeTriggerBindingKey(string bindingKey) => "EventTrigger." + bindingKey;

        /// <summary>
        /// The binding key comes before the display name, for example "Property.key.Send Mail",
        /// which is the reverse of the order used in GetActivityResourceKey.
        /// </summary>
        public static string GetRuntimePropertyBindingKey(Activity activity, string bindingKey) => $"Property.{bindingKey}.{activity.DisplayName}";

        public static string GetRuntimePropertyBindingKey(Activity activity, string bindingKey, string subKey) => $"Property.{bindingKey}.{activity.DisplayName}.{subKey}";
    }
}
