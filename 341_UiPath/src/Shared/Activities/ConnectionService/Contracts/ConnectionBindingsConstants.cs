/*
 * Binding type names produced by nameof, so their values match the same-named constants in
 * BindingsConstants.BindingTypes.
 */
namespace UiPath.Shared.Activities.ConnectionService.Contracts;

internal static class ConnectionBindingsConstants
{
    public const string EventTrigger = nameof(EventTrigger);
    public const string Connection = nameof(Connection);
    public const string Property = nameof(Property);
}
