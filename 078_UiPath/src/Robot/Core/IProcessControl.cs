using System.Threading.Tasks;

namespace UiPath.Robot.Core
{
    /// <summary>
    /// Starts the robot's helper programs; each started process joins the given group, which ends
    /// it with the others. The host hands in the implementation.
    /// </summary>
    public interface IProcessControl
    {
        Task<ISystemProcess> Start(string fileName, string arguments, AutoKillProcessGroup processGroup);
    }
}
