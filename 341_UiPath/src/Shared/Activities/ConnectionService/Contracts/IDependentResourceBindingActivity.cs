namespace UiPath.Shared.Activities.ConnectionService.Contracts;

/// <summary>
/// Resources which are bindings by nature and depend on connection service to fill in their properties
/// </summary>
interface IDependentResourceBindingActivity
{
    /// <summary>
    /// Key of the connection resource this binding depends on.
    /// </summary>
    string ParentResourceKey { get; }

    string ResourceKey { get; }

    string BindingsVersion { get; }

    string ObjectName { get; }
}
