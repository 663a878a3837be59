/*
 * Builds dotted string keys for connection bindings from connector types, binding keys, activity
 * display names and optional sub-keys. Each runtime key has a fixed prefix naming its kind.
 * Activity keys join the connection ID's literal value with the display name.
 */
using System.Activities;
using System.Linq;
using UiPath.Shared.Activities.Bindings;
using UiPath.Shared.Activities.ConnectionService.Contracts;

namespace UiPath.Shared.Activities.ConnectionService;

internal static class ConnectionBindingsHelpers
{
    public static string GenerateConnectionBindingsKeyForPublishing(string connectorType, string userBindingKey)
    {
        // Null and empty parts are dropped before joining. So ("crm", "main") gives "crm.main",
        // ("crm", "") gives "crm", and two empty parts give "".
        var nonEmptyKeys = new[] { connectorType, userBindingKey }.Where(p => !string.IsNullOrEmpty(p));
        return string.Join(".", nonEmptyKeys);
    }

    public static string GetActivityResourceKey<T>(T activity)
        where T : Activity, IConnectionServiceActivity
    {
        // Takes the literal value of the ConnectionId argument, joined by a dot to the display
        // name.
        return $"{activity.ConnectionId.GetArgumentLiteralValue()}.{activity.DisplayName}";
    }

    public static string GetActivityResourceKey<T>(T activity, string subKey)
        where T : Activity, IConnectionServiceActivity
    {
        return $"{activity.ConnectionId.GetArgumentLiteralValue()}.{activity.DisplayName}.{subKey}";
    }

    public static string GetRuntimeConnectionBindingKey(string bindingKey)
    {
        // Prefixes the key, so "main" becomes "Connection.main".
        return $"Connection.{bindingKey}";
    }

    public static string GetRuntimeTriggerBindingKey(string bindingKey)
    {
        return $"EventTrigger.{bindingKey}";
    }

    public static string GetRuntimePropertyBindingKey(Activity activity, string bindingKey)
    {
        // The display name comes after the binding key: key "Id" on activity "Get" gives
        // "Property.Id.Get".
        return $"Property.{bindingKey}.{activity.DisplayName}";
    }

    public static string GetRuntimePropertyBindingKey(Activity activity, string bindingKey, string subKey)
    {
        return $"Property.{bindingKey}.{activity.DisplayName}.{subKey}";
    }
}
