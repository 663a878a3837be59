/*
 * The lifecycle states of a job, from Pending and Running through stopping to the final outcomes.
 */
namespace UiPath.Models
{
    public enum JobState
    {
        Pending,
        Running,
        Stopping,
        Terminating,
        Faulted,
        Successful,
        Stopped
    }
}
