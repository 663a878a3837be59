/*
 * Reads version and build-time data from an assembly's file on disk; both methods swallow any
 * failure and return an empty string or default(DateTime) instead of throwing.
 */
using System;
using System.IO;
using System.Reflection;

namespace UiPath.Orchestrator.Core.Helpers
{
    public static class AssemblyExtension
    {
        public static string GetVersionWithPrereleaseTag(this Assembly assembly)
        {
            try
            {
                // Keeps the product version text before the first '+', so "1.2.3-beta+abc" gives
                // "1.2.3-beta".
                return System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion.Split('+')[0] ?? string.Empty;
            }
            catch { }
            return string.Empty;
        }

        public static DateTime GetLinkerTime(this Assembly assembly)
        {
            try
            {
                string filePath = assembly.Location;
                const int c_PeHeaderOffset = 60;
                const int c_LinkerTimestampOffset = 8;

                byte[] b = new byte[2048];
                using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    // Only the first 2048 bytes are read; if the header position or timestamp
                    // falls outside them, indexing throws and the default date is returned.
                    fs.Read(b, 0, 2048);
                }

                // The 32-bit value at offset 60 gives the PE header position; the linker timestamp
                // sits 8 bytes past it as Unix seconds.
                int i = BitConverter.ToInt32(b, c_PeHeaderOffset);
                int secondsSince1970 = BitConverter.ToInt32(b, i + c_LinkerTimestampOffset);
                DateTime dt = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                dt = dt.AddSeconds(secondsSince1970);

                return dt;
            }
            catch { }
            return default(DateTime);
        }
    }
}
