/*
 * Read-only keys for a resource binding that depends on a parent resource.
 */
namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
    internal interface IDependentResourceBindingActivity
    {
        string ParentResourceKey { get; }

        string ResourceKey { get; }

        string BindingsVersion { get; }

        string ObjectName { get; }
    }
}
