// Stand-in for the activities contracts' error action: what the debugger does with a faulted
// activity when the run goes on.
namespace UiPath.Activities.Contracts
{
    public enum ErrorAction
    {
        Continue,
        Ignore,
        Retry,
        Abort,

        /// <summary>No choice made: the robot handles the fault as it would without a debugger.</summary>
        Default,
    }
}
