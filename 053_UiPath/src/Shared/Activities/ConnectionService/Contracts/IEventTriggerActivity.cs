/*
 * Event trigger settings. Operation, object name and filter are read-only strings, and four
 * settable InArguments give the event's connector, event, object type and object id.
 */
using System.Activities;

namespace UiPath.Shared.Activities.ConnectionService.Contracts
{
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
