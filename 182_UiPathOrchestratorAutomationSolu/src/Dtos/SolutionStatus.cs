/*
 * Install and uninstall states, each in progress, completed or failed.
 */
namespace UiPath.Orchestrator.AutomationSolutions.Dtos
{
	public enum SolutionStatus
	{
		Installed,
		Uninstalled,
		Installing,
		Uninstalling,
		InstallError,
		UninstallError
	}
}
