/*
 * Describes an event trigger through read-only operation, object name and filter expression, plus
 * four settable workflow string arguments for connector, event, object type and object id.
 */
using System.Activities;

namespace UiPath.Shared.Activities.ConnectionService.Contracts;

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
