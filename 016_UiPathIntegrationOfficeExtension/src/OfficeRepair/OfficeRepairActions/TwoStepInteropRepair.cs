/*
 * Repairs an Office type library registration in two steps. First it reads the
 * Interface\{InterfaceGuidKey}\TypeLib key, falling back to its WOW6432Node copy on a 64-bit
 * system; that key's default value gives the type library GUID and its Version value gives the
 * registered version. Then, under both TypeLib\{guid} and WOW6432Node\TypeLib\{guid}, it deletes
 * every other version subkey and removes the wrong-bitness entry under version\0. Finally it
 * points the current-bitness entry at the OLB file beside the installed executable. Subclasses
 * supply only the interface GUID and the OLB name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions.ActionExecutors;
using UiPath.Integration.OfficeExtensions.Utils;
namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal abstract class TwoStepInteropRepair : RepairOfficeInteropAction
    {
        internal static readonly string TypeLibPathTemplate = "TypeLib\\{0}";
        internal static readonly string Wow64TypeLibPathTemplate = "WOW6432Node\\TypeLib\\{0}";

        internal static readonly string DefaultInterfaceTemplate = "Interface\\{0}\\TypeLib";
        internal static readonly string SysWowInterfaceTemplate = "WOW6432Node\\Interface\\{0}\\TypeLib";

        internal abstract string InterfaceGuidKey { get; }
        internal abstract string OlbName { get; }

        /// <summary>
        /// Carries both results of the first step, the TypeLib key paths and the registered
        /// version, into the second step.
        /// </summary>
        private class PathsAndVersion
        {
            public IList<string> Paths { get; set; }
            public string Version { get; set; }
        }

        protected TwoStepInteropRepair(OfficeAppInfo officeInfo, IConsoleLogger consoleLogger, IRegistry registry, IEnvironmentBitnessService environmentBitnessService) :
            base(officeInfo, consoleLogger, registry, environmentBitnessService)
        {
        }

        protected override void RepairTypeLibRegistryEntries(IRepairActionExecutor actionExecutor)
        {
            var typeLibRegPathsAndVersion = GetTypeLibRegPaths(actionExecutor);
            var pathsToTypeLibSubKey = typeLibRegPathsAndVersion.Paths;
            var registeredVersion = typeLibRegPathsAndVersion.Version;

            // Paths that do not exist are skipped silently; unlike the Excel repair, no error is
            // raised when neither path is found.
            foreach (var typeLibSubKeyPath in pathsToTypeLibSubKey)
            {
                using (var typeLib = _registry.ClassesRoot.OpenSubKey(typeLibSubKeyPath, actionExecutor.PerformsWriteOperations))
                {
                    if (typeLib == null)
                    {
                        continue;
                    }

                    // The names are copied once and shared by both steps, so the version lookup
                    // sees the subkeys as they were before the deletions.
                    var foundVersionSubfolderNames = typeLib.GetSubKeyNames().ToList();
                    RemoveBadVersionRegistries(actionExecutor, foundVersionSubfolderNames, registeredVersion, typeLib);
                    FixCurrentVersionSubFolder(actionExecutor, foundVersionSubfolderNames, registeredVersion, typeLib);
                }
            }
        }

        private PathsAndVersion GetTypeLibRegPaths(IRepairActionExecutor actionExecutor)
        {
            using (var interfaceKey = GetInterfaceKey(actionExecutor))
            {
                if (interfaceKey == null)
                {
                    throw new RepairActionException(
                        string.Format(Properties.Resources.InteropRepair_CannotFindTypeLibKeyTemplate, _officeInfo.AppType));
                }

                // The default value holds the type library GUID used to build the TypeLib paths.
                var registeredGuid = interfaceKey.GetValue(string.Empty);
                var registeredVersion = interfaceKey.GetValue("Version")?.ToString();

                if (registeredGuid == null || registeredVersion == null)
                {
                    throw new RepairActionException(
                        string.Format(Properties.Resources.InteropRepair_CannotFindTypeLibKeyTemplate, _officeInfo.AppType));
                }

                // Both paths are listed even on a 32-bit system; whichever one is missing is
                // skipped later.
                var pathsToTypeLibSubKey = new List<string>
                {
                    string.Format(TypeLibPathTemplate, registeredGuid),
                    string.Format(Wow64TypeLibPathTemplate, registeredGuid)
                };

                return new PathsAndVersion { Paths = pathsToTypeLibSubKey, Version = registeredVersion };
            }
        }

        private IRegistryKey GetInterfaceKey(IRepairActionExecutor actionExecutor)
        {
            var interfKey = string.Format(DefaultInterfaceTemplate, InterfaceGuidKey);
            var result = _registry.ClassesRoot.OpenSubKey(interfKey, actionExecutor.PerformsWriteOperations);
            // The WOW6432Node fallback is tried only on a 64-bit system and only when the default
            // key is missing; a null result makes the caller throw.
            if (result == null && _environmentBitnessService.Is64Bit) //does not exist under root
            {
                var wow64InterfKey = string.Format(SysWowInterfaceTemplate, InterfaceGuidKey);
                var wow64Result = _registry.ClassesRoot.OpenSubKey(wow64InterfKey, actionExecutor.PerformsWriteOperations);
                _consoleLogger.Trace("Searching under " + wow64Result?.Name);
                return wow64Result;
            }
            return result;
        }

        private static void RemoveBadVersionRegistries(IRepairActionExecutor actionExecutor,
            IEnumerable<string> foundVersionSubfolderNames, string registeredVersion, IRegistryKey parentKey)
        {
            // Every name except the registered version is deleted; for example, subkeys 1.7 and
            // 1.8 with registered version 1.8 leave only 1.8.
            var subVersionsToDelete = foundVersionSubfolderNames.Where(x => x != registeredVersion);
            foreach (var subVersion in subVersionsToDelete)
            {
                actionExecutor.DeleteSubTreeAction(parentKey, subVersion);
            }
        }

        /// <param name="versions">Version numbers contained as a sub-folder</param>
        /// <param name="registeredVersion">Version number from the "Version" value ex: "1.8"</param>
        private void FixCurrentVersionSubFolder(IRepairActionExecutor actionExecutor, IEnumerable<string> versions,
            string registeredVersion, IRegistryKey typeLib)
        {
            // Null when no subkey matches the registered version.
            var currentVersionSubFolder = versions.FirstOrDefault(x => x == registeredVersion);

            DeleteUnusedBitnessEntries(actionExecutor, typeLib, currentVersionSubFolder);

            SetOlbPathInCurrentBitness(actionExecutor, registeredVersion, typeLib);
        }

        private void SetOlbPathInCurrentBitness(IRepairActionExecutor actionExecutor, string registeredVersion,
            IRegistryKey typeLib)
        {
            // The OLB is expected in the executable's folder; for example, install path
            // C:\Apps\WINWORD.EXE with MSWORD.OLB gives C:\Apps\MSWORD.OLB.
            var newValue = Path.GetDirectoryName(_officeInfo.InstallPath) + "\\" + OlbName;

            // The key path is built from registeredVersion itself, not from the found subkey name,
            // and its default value is set to the OLB path.
            using (var pathInCurrentBitness = actionExecutor.CreateKeyAction(typeLib, $"{registeredVersion}\\0\\{OfficeBitnessSubFolder}"))
            {
                actionExecutor.SetValueAction(pathInCurrentBitness, string.Empty, newValue);
            }
        }

        private void DeleteUnusedBitnessEntries(IRepairActionExecutor actionExecutor, IRegistryKey typeLib,
            string currentVersionSubFolder)
        {
            // With registeredVersion 1.8, this opens 1.8\0 and deletes its
            // BadOfficeBitnessSubFolder subtree.
            var otherBitness = typeLib.OpenSubKey($"{currentVersionSubFolder}\\0", actionExecutor.PerformsWriteOperations);
            actionExecutor.DeleteSubTreeAction(otherBitness, BadOfficeBitnessSubFolder);
        }
    }

}
