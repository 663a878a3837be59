/*
 * Wraps tracking data from the executor with a flag that the bridge sets after converting the
 * record's workflow context. Wrap creates one that is not hidden.
 */
using UiPath.Models;

namespace UiPath.Studio.Plugin.Workflow.Robot.Models
{
    public class WorkflowTrackReceivedArgs
    {
        public WorkflowTrackReceivedArgs(TrackReceivedArgs executorArgs, bool isHidden = false)
        {
            ExecutorArgs = executorArgs;
            IsHidden = isHidden;
        }

        public TrackReceivedArgs ExecutorArgs { get; }
        
        public bool IsHidden { get; set; }
    }

    public static class TrackReceivedArgsExtensions
    {
        public static WorkflowTrackReceivedArgs Wrap(this TrackReceivedArgs args)
        {
            return new WorkflowTrackReceivedArgs(args);
        }
    }
}
