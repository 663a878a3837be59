/*
 * Exposes an activity's bindings key and its bindings version as strings.
 */
namespace UiPath.Shared.Activities.ConnectionService.Contracts;

public interface IBindingsActivity
{
    string BindingsKey { get; }

    string BindingsVersion { get; }
}
