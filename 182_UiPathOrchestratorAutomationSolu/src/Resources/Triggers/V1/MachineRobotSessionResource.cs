using UiPath.Orchestrator.AutomationSolutions.Core.Attributes;
using UiPath.Orchestrator.AutomationSolutions.Core.Enums;

namespace UiPath.Orchestrator.AutomationSolutions.Resources.Triggers.V1;

/// <summary>
/// Describes the robot session a trigger runs in; all three names stay internal to the solution.
/// </summary>
public class MachineRobotSessionResource
{
    /// <summary>
    /// The application user name on Windows.
    /// </summary>
    [ResourceType(ResourceType.SolutionInternal)]
    public string RobotUserName { get; set; }

    /// <summary>
    /// The machine name where the Studio application is running.
    /// </summary>
    [ResourceType(ResourceType.SolutionInternal)]
    public string MachineName { get; set; }

    /// <summary>
    /// The host name where the Studio application is running.
    /// </summary>
    [ResourceType(ResourceType.SolutionInternal)]
    public string HostName { get; set; }
}
