// Stand-in for the Hardware.Info library's memory figures: the physical memory of the machine, in
// bytes, read from /proc/meminfo on Linux and from GlobalMemoryStatusEx on Windows.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Hardware.Info
{
    public class MemoryStatus
    {
        public ulong TotalPhysical { get; set; }
        public ulong AvailablePhysical { get; set; }
    }

    public class HardwareInfo
    {
        public MemoryStatus MemoryStatus { get; private set; } = new MemoryStatus();

        /// <summary>Reads the figures anew; until then MemoryStatus keeps the last ones.</summary>
        public void RefreshMemoryStatus()
        {
            MemoryStatus = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? ReadWindows() : ReadProcMeminfo();
        }

        private static MemoryStatus ReadProcMeminfo()
        {
            var status = new MemoryStatus();
            foreach (var line in File.ReadAllLines("/proc/meminfo"))
            {
                // "MemTotal:       16318412 kB"
                var parts = line.Split(new[] { ' ', ':' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length < 2 || !ulong.TryParse(parts[1], out var kiloBytes))
                    continue;
                if (parts[0] == "MemTotal")
                    status.TotalPhysical = kiloBytes * 1024;
                else if (parts[0] == "MemAvailable")
                    status.AvailablePhysical = kiloBytes * 1024;
            }
            return status;
        }

        private static MemoryStatus ReadWindows()
        {
            var native = new MemoryStatusEx { Length = (uint)Marshal.SizeOf(typeof(MemoryStatusEx)) };
            if (!GlobalMemoryStatusEx(ref native))
                throw new InvalidOperationException("GlobalMemoryStatusEx failed: " + Marshal.GetLastWin32Error());
            return new MemoryStatus { TotalPhysical = native.TotalPhys, AvailablePhysical = native.AvailPhys };
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct MemoryStatusEx
        {
            public uint Length;
            public uint MemoryLoad;
            public ulong TotalPhys;
            public ulong AvailPhys;
            public ulong TotalPageFile;
            public ulong AvailPageFile;
            public ulong TotalVirtual;
            public ulong AvailVirtual;
            public ulong AvailExtendedVirtual;
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MemoryStatusEx buffer);
    }
}
