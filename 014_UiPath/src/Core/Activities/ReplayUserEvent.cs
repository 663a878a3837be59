/*
 * Replays a user event caught by an enclosing MonitorEvents activity, taken from that activity's
 * "args" value. Replay failures are logged and swallowed.
 */
using System;
using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Repeats a user action.
    /// </summary>
    public class ReplayUserEvent : CodeActivity
    {
        public ReplayUserEvent()
        {
            // Adds a constraint that this activity must sit under a MonitorEvents activity.
            // InterceptedEvent then defaults to the VB expression "args".
            Constraints.Add(Utilities.CheckParentConstraint.GetCheckParentConstraint<ReplayUserEvent, MonitorEvents>());
            InterceptedEvent = new InArgument<object>();
            InterceptedEvent.Expression = new Microsoft.VisualBasic.Activities.VisualBasicValue<object>("args");
        }

        /// <summary>
        /// Input. Mandatory. Event information for an event raised by a child block.
        /// </summary>
        [Browsable(false)]
        public InArgument<object> InterceptedEvent { get; set; }

        /// <inheritdoc />
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            // Declares InterceptedEvent as an In argument of type object named "InterceptedEvent".
            metadata.AddArgument(new RuntimeArgument("InterceptedEvent", typeof(object), ArgumentDirection.In));
            base.CacheMetadata(metadata);
        }

        /// <inheritdoc />
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                // Any value that is not an EventInfo, null included, becomes null here, so replay
                // is skipped with no error.
                var e = InterceptedEvent.Get(context) as EventInfo;
                e?.Replay();
            }
            catch (Exception exp)
            {
                // An exception from Replay is logged at info level only, so the activity still
                // completes normally.
                AppLog.Instance.Info(exp.Message);
            }
        }
    }
}
