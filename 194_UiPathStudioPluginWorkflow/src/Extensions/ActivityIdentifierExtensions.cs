using UiPath.Executor.Debugger.Client.Models;
using UiPath.Shared.Workflow;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Converts the activity identifiers that the debugger protocol adapters keep into the forms
    /// the designer and the runner take: a composite id (id and IdRef), an activity record, and
    /// the current track arguments from the oldest protocol's ones.
    /// </summary>
    public static class ActivityIdentifierExtensions
    {
        public static CompositeActivityId GetCompositeId(this IActivityIdentifier identifier)
        {
            return identifier == null
                ? null
                : new CompositeActivityId { Id = identifier.ActivityId, IdRef = identifier.ActivityIdRef };
        }

        public static ActivityRecord ToActivityIdentifer(this IActivityIdentifier identifier)
        {
            return identifier == null
                ? null
                : new ActivityRecord { ActivityId = identifier.ActivityId, WorkflowFilePath = identifier.WorkflowFilePath };
        }

        public static TrackReceivedArgs ToTrackReceivedArgs(this TrackReceivedArgsV1 args)
        {
            return args == null ? null : new TrackReceivedArgs { Record = args.Record };
        }
    }
}
