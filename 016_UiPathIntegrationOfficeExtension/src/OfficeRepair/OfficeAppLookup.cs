/*
 * Finds the installed Excel, Outlook, Word and PowerPoint executables and describes each one by
 * version, bitness and path. A path comes either from the caller or from the machine-wide App
 * Paths registry key named after the app's executable. The file's version resource then gives the
 * major version, and its PE header gives the bitness. GetInfoForOfficeApplications does this for
 * every mapped app and turns any failure into a logged placeholder entry, so it returns one entry
 * per app instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using UiPath.Integration.OfficeExtensions.Utils;
namespace UiPath.Integration.OfficeExtensions.OfficeRepair
{

    internal class OfficeAppLookup : IOfficeAppLookup
    {
        private readonly IRegistry _registry;
        private readonly ILogWriter _logWriter;

        /// <summary>
        /// Executable file name per app; each name is also the subkey read under App Paths, and the
        /// keys of this map decide which apps GetInfoForOfficeApplications reports.
        /// </summary>
        private readonly Dictionary<OfficeAppType, string> _officeAppTypeToExeMap = new Dictionary<OfficeAppType, string>
        {
                    {OfficeAppType.Excel, "excel.exe"},
                    {OfficeAppType.Outlook, "outlook.exe"},
                    {OfficeAppType.Word, "Winword.exe"},
                    {OfficeAppType.PowerPoint, "powerpnt.exe"}
        };

        public OfficeAppLookup(IRegistry registry, ILogWriter logWriter)
        {
            _registry = registry;
            _logWriter = logWriter;
        }

        public OfficeAppInfo GetAppInfo(OfficeAppType appType, string exePath = null)
        {
            // A null or empty path means auto-detect: for Excel this reads App Paths\excel.exe,
            // and it throws RepairActionException if that key or its default value is absent.
            if (string.IsNullOrEmpty(exePath))
            {
                exePath = GetExeLocationFromRegistry(appType);
            }

            return GetAppInfoFromExecutable(appType, exePath);
        }

        public IEnumerable<OfficeAppInfo> GetInfoForOfficeApplications()
        {
            var result = new List<OfficeAppInfo>();

            foreach (var appMapping in _officeAppTypeToExeMap)
            {
                try
                {
                    // The path is resolved here, so GetAppInfo receives a non-empty path and skips
                    // its own registry lookup.
                    var info = GetAppInfo(appMapping.Key, GetAppPathFromRegistry(appMapping.Value));
                    result.Add(info);
                }
                catch (Exception ex)
                {
                    _logWriter.Trace($"OfficeRepairExecutor - failed to auto-detect Office install path or version: {ex}");
                    // The placeholder assumes Office2016_2019_365 and x64 and leaves the install
                    // path unset.
                    result.Add(GetNullPathOfficeInfoFor(appMapping.Key));
                }
            }

            return result;
        }

        private static OfficeAppInfo GetNullPathOfficeInfoFor(OfficeAppType appType)
        {
            return new OfficeAppInfo(appType)
            {
                Version = OfficeVersion.Office2016_2019_365,
                Bitness = OfficeBitness.x64
            };
        }

        private string GetExeLocationFromRegistry(OfficeAppType appType)
        {
            return GetAppPathFromRegistry(_officeAppTypeToExeMap[appType]);
        }

        private OfficeAppInfo GetAppInfoFromExecutable(OfficeAppType appType, string exePath)
        {
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(exePath);

            var binaryType = GetBinaryType(exePath);
            // GetBinaryType returns null for anything that is not an i386 or AMD64 PE image, so
            // such files also fail this check.
            if (binaryType != BinaryType.SCS_32BIT_BINARY && binaryType != BinaryType.SCS_64BIT_BINARY)
            {
                throw new RepairActionException("Wrong binary type for: " + exePath);
            }

            var info = new OfficeAppInfo(appType);

            // The cast below maps the file's major version number straight onto OfficeVersion, so
            // only numbers that are defined members of the enum are accepted.
            if (!Enum.IsDefined(typeof(OfficeVersion), versionInfo.FileMajorPart))
            {
                throw new RepairActionException("Unknown Office version:" + versionInfo.ProductVersion);
            }

            info.Version = (OfficeVersion)versionInfo.FileMajorPart;
            info.Bitness = binaryType == BinaryType.SCS_32BIT_BINARY ? OfficeBitness.x86 : OfficeBitness.x64;
            info.InstallPath = exePath;
            return info;
        }

        private string GetAppPathFromRegistry(string appName)
        {
            string result = null;
            var pathKey = _registry.LocalMachine.OpenSubKey($@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\{appName}");
            if (pathKey != null)
            {
                // An empty value name reads the key's default value; a value that is not a string
                // also ends up null here.
                result = pathKey.GetValue("") as string;
            }

            if (result == null)
            {
                throw new RepairActionException("Could not determine executable path for " + appName);
            }

            return result;
        }

        private static BinaryType? GetBinaryType(string path)
        {
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (var br = new BinaryReader(fs))
            {
                // Offset 0x3C of the DOS header holds the 32-bit file offset of the PE signature.
                fs.Seek(0x3c, SeekOrigin.Begin);
                if (fs.Position + 4 > fs.Length)
                {
                    return null;
                }

                Int32 peOffset = br.ReadInt32();
                fs.Seek(peOffset, SeekOrigin.Begin);
                if (fs.Position + 4 > fs.Length)
                {
                    return null;
                }

                UInt32 peHead = br.ReadUInt32();
                if (peHead != 0x00004550) // "PE\0\0", little-endian
                {
                    return null;
                }

                // The 16-bit Machine field of the COFF header directly follows the signature;
                // 0x014C is i386 and 0x8664 is AMD64.
                if (fs.Position + 2 > fs.Length)
                {
                    return null;
                }

                switch (br.ReadUInt16())
                {
                    case 0x014c:
                        return BinaryType.SCS_32BIT_BINARY;
                    case 0x8664:
                        return BinaryType.SCS_64BIT_BINARY;
                    default:
                        return null;
                }
            }
        }

        [DllImport("kernel32.dll")]
        static extern bool GetBinaryType(string lpApplicationName, out UInt32 lpBinaryType);

        // ReSharper disable InconsistentNaming
        private enum BinaryType : uint
        {
            /// <summary>
            /// The header parser above only ever returns SCS_32BIT_BINARY or SCS_64BIT_BINARY.
            /// </summary>
            SCS_32BIT_BINARY = 0,
            SCS_64BIT_BINARY = 6,
            SCS_DOS_BINARY = 1,
            SCS_OS216_BINARY = 5,
            SCS_PIF_BINARY = 3,
            SCS_POSIX_BINARY = 4,
            SCS_WOW_BINARY = 2
        }
        // ReSharper restore InconsistentNaming
    }
}
