/*
 * An activity's bindings key and version, both read-only.
 */
namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
    public interface IBindingsActivity
    {
        string BindingsKey { get; }

        string BindingsVersion { get; }
    }
}
