using System.Runtime.InteropServices;

namespace UiPath.Studio.Workflow.Shared.Services
{
    /// <summary>
    /// The machine's physical memory, as the operating system reports it.
    /// </summary>
    public class DeviceMemoryInfo
    {
        public virtual ulong TotalPhysicalMemory => GetStatus().ullTotalPhys;

        public virtual ulong AvailablePhysicalMemory => GetStatus().ullAvailPhys;

        private static MemoryStatusEx GetStatus()
        {
            var status = new MemoryStatusEx { dwLength = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
            return GlobalMemoryStatusEx(ref status) ? status : default;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MemoryStatusEx
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);
    }

    /// <summary>
    /// Tells whether the machine runs low on memory (under a twentieth of it available), when
    /// work that only wastes memory, such as retrying, should stop.
    /// </summary>
    public class MemoryWatchdog
    {
        private const ulong LowMemoryDivisor = 20;
        private readonly DeviceMemoryInfo _memoryInfo;

        public MemoryWatchdog(DeviceMemoryInfo memoryInfo)
        {
            _memoryInfo = memoryInfo;
        }

        /// <summary>False when the memory can't be read.</summary>
        public bool IsMemoryLow
        {
            get
            {
                var total = _memoryInfo.TotalPhysicalMemory;
                return total > 0 && _memoryInfo.AvailablePhysicalMemory < total / LowMemoryDivisor;
            }
        }
    }
}
