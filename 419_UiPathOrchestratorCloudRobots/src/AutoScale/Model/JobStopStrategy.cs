/*
 * Byte-backed stop choices for a job: none (zero) or kill.
 */
namespace UiPath.Orchestrator.CloudRobots.AutoScale.Model
{
    public enum JobStopStrategy : byte
    {
        None = 0,
        Kill = 1,
    }
}
