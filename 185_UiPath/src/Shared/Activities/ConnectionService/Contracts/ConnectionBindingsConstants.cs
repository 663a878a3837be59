/*
 * Repeats three string values that BindingsConstants.BindingTypes also declares, spelled
 * identically.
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
