/*
 * Declares a single call that returns a snapshot of physical memory figures.
 */
namespace UiPath.Robot.Core
{
	public interface ISystemResourceMonitor
	{
		SystemResourceUsage GetResourceUsage();
	}
}
