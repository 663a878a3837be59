/*
 * Declares property contracts for workflow activities: binding key and version, connection
 * settings and event-trigger details. Values that are evaluated at run time are typed as
 * InArgument<string> from System.Activities, while fixed settings are plain strings.
 */
using System.Activities;

namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
    public interface IBindingsInfo
    {
        string BindingsKey { get; }
    }

    public interface IBindingsVersion
    {
        string BindingsVersion { get; }
    }

    public interface IConnectionServiceActivityWithoutBindings
    {
        string ConnectionAccountName { get; set; }
        InArgument<string> ConnectionId { get; set; }
        string Connector { get; }
        bool UseConnectionService { get; set; }
    }

    /// <summary>
    /// Shares BindingsVersion with IBindingsVersion and ObjectName with IEventTriggerActivity, so a
    /// single public property in a class that implements both interfaces satisfies both.
    /// </summary>
    internal interface IDependentResourceBindingActivityDetails
    {
        string BindingsVersion { get; }
        string ObjectName { get; }
    }

    internal interface IDependentResourceBindingActivityKeys
    {
        string ParentResourceKey { get; }
        string ResourceKey { get; }
    }

    public interface IEventTriggerActivity
    {
        string Operation { get; }
        string ObjectName { get; }
        string FilterExpression { get; }
        InArgument<string> UiPathEventConnector { get; set; }
        InArgument<string> UiPathEvent { get; set; }
        InArgument<string> UiPathEventObjectType { get; set; }
        InArgument<string> UiPathEventObjectId { get; set; }
    }
}
