/*
 * Gathers machine and installation details into a string dictionary that the loaders attach to
 * activation, update, release and offline requests. One shared instance starts collecting in a
 * background task as soon as it is created. It sets the user and OS names first, then runs WMI
 * queries for system, locale, display and processor, then reads the installed version from the
 * registry and the file system. Asynchronous callers wait for that task and get the complete set,
 * while GetMetadata returns the live dictionary as filled so far. Every lookup swallows its own
 * failures, so missing data shows up as absent, null or empty values instead of as exceptions.
 */
#nullable enable

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading.Tasks;
using Microsoft.Win32;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    /// <summary>
    ///     Provider for licensing metadata
    /// </summary>
    internal class MetadataProvider
    {
        /// <summary>
        ///     key corresponding to user name
        /// </summary>
        public const string UserNameKey = "userName";

        /// <summary>
        ///     key corresponding to system name
        /// </summary>
        public const string SystemNameKey = "systemName";

        /// <summary>
        ///     key corresponding to operating system name
        /// </summary>
        public const string OsNameKey = "osName";

        /// <summary>
        ///     key corresponding to system model
        /// </summary>
        public const string SystemModelKey = "systemModel";

        /// <summary>
        ///     key corresponding to system type
        /// </summary>
        public const string SystemTypeKey = "systemType";

        /// <summary>
        ///     key corresponding to system language
        /// </summary>
        public const string SystemLangKey = "systemLang";

        /// <summary>
        ///     key corresponding to processor number
        /// </summary>
        public const string ProcessorKey = "processor";

        /// <summary>
        ///     key corresponding to ram size
        /// </summary>
        public const string RamKey = "ram";

        /// <summary>
        ///     key corresponding to display resolution
        /// </summary>
        public const string DisplayResKey = "displayRes";

        /// <summary>
        ///     key corresponding to display name
        /// </summary>
        public const string DisplayNameKey = "displayName";

        /// <summary>
        ///     key corresponding to display refresh rate
        /// </summary>
        public const string DisplayRefreshRateKey = "displayRefreshRate";

        /// <summary>
        ///     key corresponding to the UiPath Enterprise version
        /// </summary>
        public const string VersionKey = "version";

        /// <summary>
        /// Lazy in its default thread-safe mode builds the instance only once, so the first access
        /// to Instance starts collection and collection never runs again.
        /// </summary>
        private static readonly Lazy<MetadataProvider> Singleton = new(() => { return new MetadataProvider(); });
        public static MetadataProvider Instance => Singleton.Value;
        /// <summary>
        /// A concurrent dictionary is used because the background task writes to it while
        /// GetMetadata may hand it out to readers on other threads.
        /// </summary>
        private readonly ConcurrentDictionary<string, string> _metadata = new();
        private readonly Task<IDictionary<string, string>> _populateMetadataTask;

        /// <summary>
        ///     Constructs a MetadataProvider
        /// </summary>
        internal MetadataProvider()
        {
            // Runs on the thread pool so the constructor returns at once. PopulateFromCim catches
            // every exception, so WMI problems do not fault this task.
            _populateMetadataTask = Task.Run(() =>
            {
                PopulateFromCim();
                PopulateVersion();
                // The task's result is the shared dictionary object itself, not a copy.
                return (IDictionary<string, string>) _metadata;
            });
        }

        /// <summary>
        /// Waits for collection to finish, copies the collected values into a new dictionary, then
        /// lets user entries overwrite matching keys. For example, collected {version: "1", ram:
        /// "8"} merged with user {version: "2", note: "x"} gives version "2", ram "8" and note "x".
        /// The shared dictionary is never changed.
        /// </summary>
        public virtual async Task<IDictionary<string, string>> MergeAsync(IDictionary<string, string> userMetadata)
        {
            var result = new Dictionary<string, string>(await GetMetadataAsync());
            foreach (var key in userMetadata.Keys) result[key] = userMetadata[key];

            return result;
        }

        /// <summary>
        ///     Get metadata asynchronously
        /// </summary>
        public async Task<IDictionary<string, string>> GetMetadataAsync() => await _populateMetadataTask;

        /// <summary>
        ///     Only synchronous metadata
        /// </summary>
        public virtual IDictionary<string, string> GetMetadata() => _metadata;

        private void PopulateFromCim()
        {
            // User and OS names are set before the try, so they are present whatever happens in
            // the WMI queries.
            _metadata[UserNameKey] = Environment.UserName;
            _metadata[OsNameKey] = Environment.OSVersion.VersionString;
            // The four queries run one after another inside a single try. The first one that
            // throws leaves all later keys unset, while keys written earlier keep their values.
            try
            {
                using (var system = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_ComputerSystem")
                       ))
                {
                    var systemManagementObject = GetAndBindFirstManagementObject(system);
                    // When the query yields no object, these keys are stored with a null value
                    // instead of being left out.
                    _metadata[SystemNameKey] = systemManagementObject?["Name"]?.ToString();
                    _metadata[SystemModelKey] = systemManagementObject?["Model"]?.ToString();
                    _metadata[RamKey] = systemManagementObject?["TotalPhysicalMemory"]?.ToString();

                    //while "Win32_OperatingSystem" has this entry "OSArchitecture", this WMI entry is deprecated
                    //so not using os
                    _metadata[SystemTypeKey] = systemManagementObject?["SystemType"]?.ToString();
                }

                using (var operatingSystem =
                       new ManagementObjectSearcher(new ObjectQuery("SELECT Locale FROM Win32_OperatingSystem")))
                {
                    var operatingSystemManagementObject = GetAndBindFirstManagementObject(operatingSystem);
                    _metadata[SystemLangKey] = operatingSystemManagementObject?["Locale"]?.ToString();
                }

                using (var display = new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_VideoController"))
                      )
                {
                    var displayManagementObject = GetAndBindFirstManagementObject(display);
                    // The display values are built with interpolation, so a missing object gives
                    // empty strings and a resolution of " x " instead of null.
                    _metadata[DisplayNameKey] = $"{displayManagementObject?["Name"]}";
                    _metadata[DisplayResKey] =
                        $"{displayManagementObject?["CurrentHorizontalResolution"]} x {displayManagementObject?["CurrentVerticalResolution"]}";
                    _metadata[DisplayRefreshRateKey] = $"{displayManagementObject?["CurrentRefreshRate"]}";
                }

                using (var processor =
                       new ManagementObjectSearcher(new ObjectQuery("SELECT * FROM Win32_Processor")))
                {
                    var processorManagementObject = GetAndBindFirstManagementObject(processor);
                    _metadata[ProcessorKey] = processorManagementObject?["Name"]?.ToString();
                }
            }
            catch (ManagementException)
            {
            }
            catch (PlatformNotSupportedException)
            {
                // Where WMI is not supported on the platform, the system name is still filled in
                // from Environment.MachineName.
                _metadata[SystemNameKey] = Environment.MachineName;
            }
            catch (InvalidOperationException)
            {
                // missing wmi support
            }
            catch (Exception)
            {
                // exception is ignored to not alter the interaction workflow
            }
        }

        private void PopulateVersion()
        {
            // All three sources are queried every time, even when an earlier one has already found
            // a version, and each returns null on any failure. When all three are null, the
            // version key is never added.
            var communityVersion = ExtractCommunityVersionFromRegistry();
            var enterpriseVersionFromFile = ExtractEnterpriseVersionFromFile();
            var enterpriseVersionFromRegistry = ExtractEnterpriseVersionFromRegistry();

            //Order here is important: later sources override earlier ones, so the community version
            //is only kept when no enterprise version is found.
            if (communityVersion != null) _metadata[VersionKey] = communityVersion;
            if (enterpriseVersionFromFile != null) _metadata[VersionKey] = enterpriseVersionFromFile;
            if (enterpriseVersionFromRegistry != null) _metadata[VersionKey] = enterpriseVersionFromRegistry;
        }

        /// <summary>
        /// Reads DisplayVersion from the per-user uninstall entry. A missing key or value yields
        /// null, and the finally block disposes the key whether or not the read succeeds.
        /// </summary>
        private static string? ExtractCommunityVersionFromRegistry()
        {
            RegistryKey? uninstallPath = null;
            try
            {
                uninstallPath =
                    Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\UiPath");
                return uninstallPath?.GetValue("DisplayVersion")?.ToString();
            }
            catch (Exception)
            {
                //ignore exceptions and don't bring it to the caller's level
                return null;
            }
            finally
            {
                uninstallPath?.Dispose();
            }
        }

        /// <summary>
        /// Looks up the install directory in the 32-bit registry view and reads the file version of
        /// the executable there. A missing directory entry returns null, and a missing or
        /// unreadable file throws inside the try, which also returns null.
        /// </summary>
        private static string? ExtractEnterpriseVersionFromFile()
        {
            RegistryKey? key = null;
            try
            {
                key = Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\WOW6432Node\UiPath\UiPath Studio");
                var studioInstallDir = key?.GetValue("InstallDir")?.ToString();
                if (studioInstallDir != null)
                    return FileVersionInfo.GetVersionInfo(Path.Combine(studioInstallDir, "UiPath.Studio.exe"))
                        .FileVersion;

                return null;
            }
            catch (Exception)
            {
                //ignore exceptions and don't bring it to the caller's level
                return null;
            }
            finally
            {
                key?.Dispose();
            }
        }

        private static string? ExtractEnterpriseVersionFromRegistry()
        {
            try
            {
                string[]? subkeyNames;
                using (var uninstallKey = Registry.LocalMachine.OpenSubKey(
                           @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    subkeyNames = uninstallKey?.GetSubKeyNames();
                }

                // Scans every subkey of the 32-bit machine-wide uninstall list and takes the first
                // one whose DisplayName matches. Its DisplayVersion is then read below.
                var uiPathStudioKey = subkeyNames?.FirstOrDefault(key =>
                    IsStudioInstallation(@"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall",
                        key));
                using (var key = Registry.LocalMachine.OpenSubKey(
                           @"SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\" + uiPathStudioKey))
                {
                    return key?.GetValue("DisplayVersion")?.ToString();
                }
            }
            catch (Exception)
            {
                //ignore exceptions and don't bring it to the caller's level
                return null;
            }
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive. A subkey that cannot be opened or has no
        /// DisplayName counts as no match.
        /// </summary>
        private static bool IsStudioInstallation(string baseKey, string key)
        {
            using (var uninstallKey = Registry.LocalMachine.OpenSubKey(baseKey + "\\" + key))
            {
                return uninstallKey?.GetValue("DisplayName")?.ToString() == "UiPath Studio";
            }
        }

        /// <summary>
        /// Runs the query and returns its first result as a ManagementObject. Callers read every
        /// property through null-conditional access, so a null return becomes missing data.
        /// </summary>
        private static ManagementObject? GetAndBindFirstManagementObject(ManagementObjectSearcher mbSearcher)
        {
            var enumerator = mbSearcher.Get().GetEnumerator();
            enumerator.MoveNext();
            return enumerator.Current as ManagementObject;
        }
    }
}
