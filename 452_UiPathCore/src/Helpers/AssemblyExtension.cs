using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;


namespace UiPath.Core.Helpers
{
    /// <summary>
    /// Version and build-time helpers that return empty or default values instead of throwing.
    /// </summary>
    public static class AssemblyExtension
    {
        public static string GetVersionWithPrereleaseTag(this Assembly assembly)
        {
            try
            {
                // Keeps only the part before "+", so "1.2.3-beta+abc" becomes "1.2.3-beta".
                return FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion.Split('+')[0] ?? string.Empty;
            }
            catch
            {
                // in UnitTests the version info is not set and this code throws exception, but tests should pass anyway
            }

            return string.Empty;
        }

        /// <summary>
        /// Reads the linker timestamp from the PE header: a 32-bit offset at byte 60 points to the
        /// PE signature, and the timestamp sits 8 bytes after it.
        /// </summary>
        public static DateTime GetLinkerTime(this Assembly assembly)
        {
            try
            {
                var filePath = assembly.Location;
                const int peHeaderOffset = 60;
                const int linkerTimestampOffset = 8;
                var b = new byte[2048];
                using (var s = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // Only the first 2048 bytes are read. If the header lies beyond them, the next
                    // lines index out of range and the method returns default.
                    s.Read(b, 0, 2048);
                }
                var i = BitConverter.ToInt32(b, peHeaderOffset);
                var linkerTime = BitConverter.ToInt32(b, i + linkerTimestampOffset);
                var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The timestamp counts seconds since the Unix epoch, in UTC.
                return epoch.AddSeconds(linkerTime);
            }
            catch
            {
                // in UnitTests the version info is not set and this code throws exception, but tests should pass anyway
            }

            return default(DateTime);
        }
    }
}
