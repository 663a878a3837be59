/*
 * Binding type names with the same text as the matching BindingsConstants.BindingTypes entries.
 */
namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
    internal static class ConnectionBindingsConstants
    {
        public const string EventTrigger = "EventTrigger";
        public const string Connection = "Connection";
        public const string Property = "Property";
    }
}
