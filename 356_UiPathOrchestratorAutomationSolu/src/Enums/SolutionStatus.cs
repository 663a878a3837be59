/*
 * Lists a solution's install and uninstall states, including in-progress and error states.
 */
namespace UiPath.Orchestrator.AutomationSolutions.Core.Enums;

public enum SolutionStatus
{
    Installed = 0,
    Uninstalled = 1,
    Installing = 2,
    Uninstalling = 3,
    InstallError = 4,
    UninstallError = 5,
}
