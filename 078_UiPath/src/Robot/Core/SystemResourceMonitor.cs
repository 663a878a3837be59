/*
 * Reports total and available physical memory in whole megabytes, refreshing the hardware reader's
 * memory status on every call before reading it.
 */
namespace UiPath.Robot.Core
{
	public class SystemResourceMonitor : ISystemResourceMonitor
    {
		private readonly Hardware.Info.HardwareInfo _hardwareInfo = new Hardware.Info.HardwareInfo();
        private const ulong MegaByte = 1048576;

		public SystemResourceUsage GetResourceUsage()
		{
            _hardwareInfo.RefreshMemoryStatus();
			// Integer division truncates, so 1,572,864 bytes yields 1.
			var totalPhysicalMemory = _hardwareInfo.MemoryStatus.TotalPhysical / MegaByte;
			var availablePhysicalMemory = _hardwareInfo.MemoryStatus.AvailablePhysical / MegaByte;

            return new SystemResourceUsage(totalPhysicalMemory, availablePhysicalMemory);
        }
    }
}
