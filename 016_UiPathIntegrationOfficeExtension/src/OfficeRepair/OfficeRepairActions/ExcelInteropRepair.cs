/*
 * Repairs Excel's COM type library registration under HKEY_CLASSES_ROOT through an
 * IRepairActionExecutor, whose PerformsWriteOperations also decides whether keys are opened
 * writable. For the type library key, plus its WOW6432Node copy on a 64-bit system, it deletes
 * every version subkey except TypeLibVersion, removes the wrong-bitness entry and points the
 * current-bitness entry at the install path. If neither key exists it throws
 * RepairActionException. Otherwise, for Office versions other than Office2016_2019_365, it then
 * deletes an empty 2.8 subkey under OfficeTypeLibKey.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions.ActionExecutors;
using UiPath.Integration.OfficeExtensions.Properties;
using UiPath.Integration.OfficeExtensions.Utils;
namespace UiPath.Integration.OfficeExtensions.OfficeRepair.OfficeRepairActions
{
    internal class ExcelInteropRepair : RepairOfficeInteropAction
    {
        public ExcelInteropRepair(OfficeAppInfo officeInfo,
            IConsoleLogger logger,
            IRegistry registry,
            IEnvironmentBitnessService environmentBitnessService) :
            base(officeInfo, logger, registry, environmentBitnessService)
        {
        }

        public const string TypeLibRegistryKey =
            @"TypeLib\{00020813-0000-0000-C000-000000000046}";

        public const string Wow32TypeLibRegistryKey =
            @"WOW6432Node\TypeLib\{00020813-0000-0000-C000-000000000046}";

        public const string OfficeTypeLibKey =
            @"TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}";

        public const string Wow32OfficeTypeLibKey =
            @"WOW6432Node\TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}";

        /// <summary>
        /// Version subkey under OfficeTypeLibKey that is deleted only when it has no subkeys and no
        /// values.
        /// </summary>
        private const string Skype2016SubKey = "2.8";

        protected override void RepairTypeLibRegistryEntries(IRepairActionExecutor actionExecutor)
        {
            var typeLibsToRepair = GetKeys(TypeLibRegistryKey, Wow32TypeLibRegistryKey);
            var atLeastOneKeyFound = false;
            foreach (var typeLibKeyName in typeLibsToRepair)
            {
                using (var typeLibKey = _registry.ClassesRoot.OpenSubKey(typeLibKeyName, actionExecutor.PerformsWriteOperations))
                {
                    if (typeLibKey == null)
                    {
                        continue;
                    }

                    //we have found the key at least once
                    atLeastOneKeyFound = true;
                    // Order matters: removing other versions first leaves only TypeLibVersion,
                    // then the wrong-bitness entry under TypeLibVersion\0 is dropped before the
                    // current one is written.
                    RemoveBadVersionRegistries(actionExecutor, typeLibKey, _officeInfo.TypeLibVersion);
                    DeleteUnusedBitnessEntries(actionExecutor, typeLibKey);
                    FixCurrentVersionSubFolder(actionExecutor, typeLibKey);
                }
            }

            // Reached only if neither the default key nor the WOW6432Node key could be opened; one
            // found key is enough to continue.
            if (atLeastOneKeyFound == false)
            {
                throw new RepairActionException(
                    string.Format(Resources.InteropRepair_CannotFindTypeLibKeyTemplate, _officeInfo.AppType));
            }

            DeleteEmptySkypeForBusiness2016Key(actionExecutor);
        }

        private void DeleteEmptySkypeForBusiness2016Key(IRepairActionExecutor actionExecutor)
        {
            // Office2016_2019_365 leaves the 2.8 subkey untouched; every other version goes on to
            // the check below.
            if (_officeInfo.Version == OfficeVersion.Office2016_2019_365)
            {
                return;
            }

            var keys = GetKeys(OfficeTypeLibKey, Wow32OfficeTypeLibKey);
            foreach (var keyPath in keys)
            {
                using (var officeTypeLib = _registry.ClassesRoot.OpenSubKey(keyPath, actionExecutor.PerformsWriteOperations))
                {
                    // HKEY_CLASSES_ROOT\TypeLib\{2DF8D04C-5BFA-101B-BDE5-00AA0044DE52}\2.8

                    var skype2016Key = officeTypeLib?.GetSubKeyNames().FirstOrDefault(x => x == Skype2016SubKey);
                    if (skype2016Key == null)
                    {
                        continue;
                    }

                    //check is empty, and delete
                    using (var skypeThatNeedsTobeAuthorized = _registry.ClassesRoot.OpenSubKey(keyPath + @"\" + Skype2016SubKey, actionExecutor.PerformsWriteOperations))
                    {
                        // A 2.8 subkey with any content is left in place, and only a warning is
                        // logged.
                        if (skypeThatNeedsTobeAuthorized.SubKeyCount == 0 && skypeThatNeedsTobeAuthorized.ValueCount == 0)
                        {
                            actionExecutor.DeleteSubTreeAction(officeTypeLib, Skype2016SubKey);
                        }
                        else
                        {
                            _consoleLogger.Trace(
                                string.Format(Resources.ExcelRepair_Skype2016InstalledWarning, _officeInfo.Version));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a 64-bit system both paths are returned, the default one first; on a 32-bit system
        /// only the default one is returned.
        /// </summary>
        private IEnumerable<string> GetKeys(string defaultKey, string wow32Key)
        {
            var keysToRepair = new List<string> { defaultKey };
            if (_environmentBitnessService.Is64Bit)
            {
                //repair under WOW32Node as well
                keysToRepair.Add(wow32Key);
            }

            return keysToRepair;
        }

        private static void RemoveBadVersionRegistries(IRepairActionExecutor actionExecutor, IRegistryKey typeLibKey,
            string targetVersion)
        {
            // Every subkey whose name differs from targetVersion is deleted; for example, with
            // subkeys 1.7 and 1.9 and target 1.9, only 1.7 is removed.
            var subVersionsToDLete = typeLibKey.GetSubKeyNames().Where(x => x != targetVersion);
            foreach (var subVersion in subVersionsToDLete)
            {
                actionExecutor.DeleteSubTreeAction(typeLibKey, subVersion);
            }
        }

        private void DeleteUnusedBitnessEntries(IRepairActionExecutor actionExecutor, IRegistryKey typeLibKey)
        {
            // When TypeLibVersion\0 does not exist there is nothing to clean, and no delete is
            // attempted.
            using (var osBitness = typeLibKey.OpenSubKey(_officeInfo.TypeLibVersion + @"\0", actionExecutor.PerformsWriteOperations))
            {
                if (osBitness != null)
                {
                    actionExecutor.DeleteSubTreeAction(osBitness, BadOfficeBitnessSubFolder);
                }
            }
        }

        private void FixCurrentVersionSubFolder(IRepairActionExecutor actionExecutor, IRegistryKey typeLibKey)
        {
            // The key TypeLibVersion\0\OfficeBitnessSubFolder is created through the executor, and
            // its default value (empty name) is set to the full path of the Excel executable
            // itself.
            var versionSubFolder = _officeInfo.TypeLibVersion + @"\0";
            using (var pathInCurrentBitness = actionExecutor.CreateKeyAction(typeLibKey, versionSubFolder + @"\" + OfficeBitnessSubFolder))
            {
                actionExecutor.SetValueAction(pathInCurrentBitness, string.Empty, _officeInfo.InstallPath);
            }
        }
    }
}
