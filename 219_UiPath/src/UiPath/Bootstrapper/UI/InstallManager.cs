/*
 * Drives a WiX Burn bootstrapper for a chain of three MSI packages (Studio & Robot, Orchestrator,
 * Remote Runtime) plus helper packages. It wraps the engine calls Detect, Plan, Apply and Quit,
 * and handles engine events. During detection it records each package's installed state in the
 * shared `_bootstrapperAppData.Data`. During planning it decides a requested state per package
 * from `CurrentOperation`. The order matters: the constructor fills in display versions, then
 * `Detect` raises `DetectBegin`, the per-package and related-product callbacks, and
 * `DetectComplete`. Any `Plan*` method assigns `CurrentOperation` before asking the engine to
 * plan, because `OnPlanPackageBegin` reads it.
 */
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using UiPath.Bootstrapper.UI.BurnIntegration;
using UiPath.Bootstrapper.UI.Exceptions;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Common;

namespace UiPath.Bootstrapper.UI
{
    using BundleData = BurnIntegration.BootstrapperApplicationData.Bundle;

    /// <summary>
    /// MEF shares one instance among all importers, so `CurrentOperation` and the detected package
    /// states are seen by every part that imports this class.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class InstallManager
    {
        #region Product and apps constants
        public const string StudioPackageId = "UiPathStudio.msi";
        public const string StudioPackageDisplayName = "Studio & Robot";

        public const string OrchestratorPackageId = "UiPathOrchestrator.msi";
        public const string OrchestratorPackageDisplayName = "Orchestrator";

        public const string DriverPackageId = "UiPathRemoteRuntime.msi";
        public const string DriverPackageDisplayName = "Remote Runtime";

        /// <summary>
        /// Maps each chained MSI package id to its user-facing name; keys are the same ids used to
        /// index `Data.Packages`.
        /// </summary>
        public static Dictionary<string, string> TitlesDictionary = new Dictionary<string, string>
        {
            { StudioPackageId, StudioPackageDisplayName },
            { OrchestratorPackageId, OrchestratorPackageDisplayName },
            { DriverPackageId, DriverPackageDisplayName }
        };

        public const string RobotFeature = "Robot";
        public const string ProductFeature = "ProductFeature";
        public const string OrchestratorFeature = "OrchestratorFeature";

        public const string DisplayVersionKey = "DisplayVersion";
        public const string StudioDisplayVersionKey = "StudioDisplayVersion";
        public const string OrchestratorDisplayVersionKey = "OrchestratorDisplayVersion";
        public const string DriverDisplayVersionKey = "DriverDisplayVersion";
        #endregion


        #region Burn Arguments
        public const string ProductCodesToUninstallKey = "ProductCodesToUninstall";
        public const string BundleProductCodeKey = "BundleProductCode";
        /// <summary>
        /// The value must match the helper package id in the bundle chain exactly as spelled,
        /// because `OnPlanPackageBegin` switches on it.
        /// </summary>
        public const string UninstallLocalizedPackagesKey = "UnistallLocalizedPackages";
        public const string UninstallBundleManuallyKey = "UninstallBundleManually";
        public const string WriteBundleDisplayVersionPackageKey = "WriteBundleDisplayVersionToRegistry";
        /// <summary>
        /// Name of the Burn built-in variable that holds the bundle log file path; read once in the
        /// constructor.
        /// </summary>
        public const string BundleLogPathVariableName = "WixBundleLog";
        #endregion

        public const string FatalErrorMessage = "A critical error has occurred. Please verify the log files located in your %TEMP% folder. The installer will now exit.";

        #region Fields

        private BootstrapperApplication _bootstrapper;
        private Engine _engine;
        private readonly Dictionary<string, string> _displayVersionMap = new Dictionary<string, string>();
        private BootstrapperApplicationData _bootstrapperAppData;
        /// <summary>
        /// Orchestrator states that make `Handle_18_2_OrEarlier_Upgrade` throw
        /// `InvalidUpgradeException` when an old combined product also carries the Orchestrator
        /// feature.
        /// </summary>
        private readonly InstalledPackageState[] OrchestratorForbiddenUpgrades = new InstalledPackageState[]
        {
            InstalledPackageState.LowerVersionInstalled, InstalledPackageState.BundleVersionInstalled, InstalledPackageState.HigherVersionInstalled
        };

        /// <summary>
        /// Static so code without an instance can find the log; it is assigned from the engine
        /// variable each time the constructor runs.
        /// </summary>
        public static string BundleLogPath;

        /// <summary>
        /// Is Modify request by default but is forced to Uninstall if mixed with
        /// higher bundles or localized bundles in the chain
        /// </summary>
        public bool ExistingBundleRequiresUninstall { get; set; }
        /// <summary>
        /// These read the action Burn was launched with, not `CurrentOperation.Action`, so they
        /// stay fixed for the whole session.
        /// </summary>
        public bool IsUninstallRequest => _bootstrapper.Command.Action == LaunchAction.Uninstall;
        public bool IsChangeRequest => _bootstrapper.Command.Action == LaunchAction.Modify;
        //Major upgrade is applied only if bundle version > the one already installed
        public bool IsUninstallForUpgradeRequest =>
            _bootstrapper.Command.Action == LaunchAction.Uninstall &&
             _bootstrapper.Command.Relation == RelationType.Upgrade;

        public Operation CurrentOperation { get; private set; }
        /// <summary>
        /// Read from the engine variable on every access, not cached.
        /// </summary>
        public string BundleDisplayVersion => _engine.StringVariables[DisplayVersionKey];
        public string BundleId => _bootstrapperAppData.Data.Id;
        public InstalledPackageState StudioState =>
            _bootstrapperAppData.Data.Packages[StudioPackageId].CurrentState;
        public InstalledPackageState OrchestratorState =>
            _bootstrapperAppData.Data.Packages[OrchestratorPackageId].CurrentState;
        public InstalledPackageState DriverState =>
            _bootstrapperAppData.Data.Packages[DriverPackageId].CurrentState;
        /// <summary>
        /// `InstalledProductCode` is filled in by `SetRelatedBundleData`; until then it holds its
        /// default and this is false unless the constant has that same value.
        /// </summary>
        public bool BundleRequiresManualUninstall => _bootstrapperAppData.Data.InstalledProductCode ==
            BundleData.PlatformProductCode_19_10_1;
       
        #endregion

        [ImportingConstructor]
        public InstallManager(BootstrapperApplication bootstrapper, Engine engine, BootstrapperApplicationData bootstrapperAppData)
        {
            _bootstrapper = bootstrapper;
            _engine = engine;
            _bootstrapperAppData = bootstrapperAppData;
            // Static field overwritten here, so the value comes from the most recently constructed
            // instance.
            BundleLogPath = _engine.StringVariables[BundleLogPathVariableName];
            // Must run before detection, since `Handle_18_3_OrLater_Upgrade` parses each package's
            // `DisplayVersion` into a `SemanticVersion`.
            FillInDisplayVersions();
        }

        #region Public Operation Methods
        internal void Detect()
        {
            _engine.Detect();
        }

        internal void UninstallBootstrapper()
        {
            // `CurrentOperation` is assigned before `Plan` because the planning callbacks decide
            // each package's requested state from it.
            CurrentOperation = Operation.CreateForAll(_bootstrapperAppData.Data, LaunchAction.Uninstall);
            _engine.Plan(LaunchAction.Uninstall);
        }

        internal void PlanInstall(LaunchAction action, string packageId)
        {
            // The engine is always planned with Install; the caller's action (for example Modify)
            // survives only in `CurrentOperation`, where `OnPlanPackageBegin` uses it per package
            // and enables the display-version helper package only for Install.
            CurrentOperation = Operation.CreatePackageOperation(_bootstrapperAppData.Data, action, packageId);
            _engine.Plan(LaunchAction.Install);
        }

        internal void PlanUninstall(string packageId)
        {
            CurrentOperation = Operation.CreatePackageOperation(_bootstrapperAppData.Data, LaunchAction.Uninstall, packageId);
            _engine.Plan(LaunchAction.Uninstall);
        }

        public void Apply(IntPtr mainWindowHandle)
        {
            _engine.Apply(mainWindowHandle);
        }

        internal void Quit()
        {
            _engine.Quit(0);
        }

        internal string GetUpgradeCode(string packageId)
        {
            // Returns the upgrade code only for ids present in the package map, and an empty
            // string for any other id.
            var packages = _bootstrapperAppData?.Data?.Packages;

            if (packages.Keys.Contains(packageId))
            {
                return _bootstrapperAppData.Data.Packages[packageId].UpgradeCode;
            }

            return string.Empty;
        }

        internal string GetPackageDisplayName(string packageId)
        {
            var packages = _bootstrapperAppData?.Data?.Packages;

            if (packages.Keys.Contains(packageId))
            {
                return _bootstrapperAppData.Data.Packages[packageId].DisplayName;
            }

            return string.Empty;
        }

        internal string GetPackageDisplayTitle(string packageId)
        {
            // An empty string is returned when the package has no display title.
            return _bootstrapperAppData?.Data?.Packages[packageId]?.DisplayTitle ?? string.Empty;
        }

        internal Version GetPackageVersion(string packageId)
        {
            try
            {
                // Parsed with `System.Version`: "20.4.1" becomes 20.4.1, while null or empty gives
                // null. A malformed string such as "20.x" makes the constructor throw, and the
                // catch turns that into null as well.
                var ver = _bootstrapperAppData?.Data?.Packages[packageId]?.Version;

                return string.IsNullOrEmpty(ver) ? null : new Version(ver);
            }
            catch
            { 
                // Invalid version 
                return null;
            }
        }

        /// <summary>
        /// Never returns false: it returns true or throws `InsufficientDiskSpaceException`. The
        /// check covers only the volume holding the temp folder. Example: a package size of
        /// 500,000,000 against 400,000,000 free bytes on that drive throws.
        /// </summary>
        internal bool ValidateFreeSpaceRequirement(string packageId)
        {
            var size = _bootstrapperAppData.Data.Packages[packageId].PackageSize;

            var tempPathDirectory = new DirectoryInfo(Path.GetTempPath());
            // `Root.FullName` of a temp path such as C:\Users\x\AppData\Local\Temp is "C:\", so
            // the free space of drive C is what gets checked.
            var tempPathVolume = new DriveInfo(tempPathDirectory.Root.FullName);

            if(tempPathVolume == null || !tempPathVolume.IsReady || tempPathVolume.TotalFreeSpace < size)
            {
                throw new InsufficientDiskSpaceException();
            }

            return true;
        }
        #endregion

        #region Bootstrapper Event Callbacks

        #region Main Detection Callbacks
        /// <summary>
        /// Clearing installed-product data and the two engine variables lets a repeated `Detect`
        /// start from a clean state.
        /// </summary>
        public void DetectBegin(object sender, DetectBeginEventArgs e)
        {
            _bootstrapperAppData.Data.ResetInstalledProducts();
            ResetVariables();
            LogEvent("DetectBegin", $"Bundle installed: {e.Installed}");
        }

        /// <summary>
        /// Used to determine if an Orchestrator of STUDIO package
        /// is in Absent or Present state
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void DetectPackageComplete(object sender, DetectPackageCompleteEventArgs e)
        {
            LogEvent("DetectPackageComplete", $"Package {e.PackageId} : {e.State}");

            // Present means the exact chained MSI is installed, so its current version is taken
            // from the bundled package version. Other states leave whatever
            // `DetectRelatedMsiPackage` recorded.
            if (e.State == PackageState.Present)
            {
                var package = _bootstrapperAppData.Data.Packages[e.PackageId];
                package.CurrentState = InstalledPackageState.BundleVersionInstalled;
                package.CurrentVersion = Version.Parse(package.Version);
            }
        }

        public void DetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            // Raised for an installed product related to a chained package by upgrade code. The
            // product code and version are recorded whatever the operation.
            var package = _bootstrapperAppData.Data.Packages[e.PackageId];

            package.InstalledProductCode = e.ProductCode;
            
            switch (e.Operation)
            {
                // Downgrade means the installed product is newer than the chained one.
                case RelatedOperation.Downgrade:
                    package.CurrentState = InstalledPackageState.HigherVersionInstalled;
                    break;
                case RelatedOperation.MajorUpgrade:
                    // Picks the handler by the installed version. Remote Runtime or 18.3.0 and
                    // later go to the three-field comparison. For example 18.2.4 falls in the
                    // 17.1.0 to 18.3.0 range, and 16.2.1 falls below 17.1.0. Other related
                    // operations only record the product code and version.
                    if (e.Version >= new Version(18, 3, 0) || e.PackageId == DriverPackageId)
                    {
                        Handle_18_3_OrLater_Upgrade(e);
                    }
                    else if (e.Version >= new Version(17, 1, 0))
                    {
                        Handle_18_2_OrEarlier_Upgrade(e.ProductCode);
                    }
                    else
                    {
                        Handle_16_2_OrEarlier_Upgrade(e.ProductCode);
                    }
                    break;
            }

            package.CurrentVersion = e.Version;
        }

        public void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            LogEvent("DetectComplete", $"Status: {e.Status} ");
            
            // An uninstall requested at launch is planned automatically. An uninstall done as part
            // of another bundle's upgrade selects no packages, so each chained MSI gets
            // `RequestState.None`. Any other uninstall removes all three.
            if(IsUninstallRequest)
            {
                CurrentOperation = IsUninstallForUpgradeRequest ? 
                    Operation.CreateForNone(_bootstrapperAppData.Data, LaunchAction.Uninstall) : 
                    Operation.CreateForAll(_bootstrapperAppData.Data, LaunchAction.Uninstall);

                _engine.Log(LogLevel.Verbose, "Invoking automatic plan for uninstall");
                _engine.Plan(LaunchAction.Uninstall);
            }

            // Detection is finished whatever the launch action, so the splash screen is closed
            // here.
            _engine.CloseSplashScreen();
        }
        #endregion

        #region Engine Callbacks
        /// <summary>
        /// Called once per chain package while planning, to set its requested state. The three MSIs
        /// follow `CurrentOperation`, the helper packages follow flags and detected data, and any
        /// other package id cancels the plan.
        /// </summary>
        public void OnPlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            var packageId = e.PackageId;

            switch (packageId)
            {
                case UninstallBundleManuallyKey:
                    // The manual-uninstall helper runs only when both flags hold. It receives the
                    // installed bundle's product code formatted with "B", i.e. a GUID in braces.
                    if (ExistingBundleRequiresUninstall && BundleRequiresManualUninstall)
                    {
                        e.State = RequestState.Present;

                        _engine.StringVariables[BundleProductCodeKey] =
                            _bootstrapperAppData.Data.InstalledProductCode.ToString("B");
                    }
                    else
                    {
                        e.State = RequestState.None;
                    }
                    break;
                case UninstallLocalizedPackagesKey:
                    // `InstalledLocalizedCodes` is empty unless the operation is an uninstall that
                    // selected packages detected as `LocalizedBundleVersionInstalled`.
                    e.State = CurrentOperation.InstalledLocalizedCodes != string.Empty ?
                        RequestState.Present :
                        RequestState.None;
                    break;
                case WriteBundleDisplayVersionPackageKey:
                    e.State = CurrentOperation.Action == LaunchAction.Install ?
                        RequestState.Present :
                        RequestState.None;
                    break;
                case StudioPackageId:
                case OrchestratorPackageId:
                case DriverPackageId:
                    // Packages not selected by the current operation get None and are left as they
                    // are.
                    if(CurrentOperation.PackageIds.Contains(e.PackageId))
                    {
                        switch (CurrentOperation.Action)
                        {
                            case LaunchAction.Uninstall:
                                e.State = RequestState.Absent;
                                break;
                            case LaunchAction.Install:
                            case LaunchAction.Modify:
                                // The check throws rather than returning false when space is
                                // short, so the exception leaves this callback.
                                if (!ValidateFreeSpaceRequirement(e.PackageId))
                                {
                                    break;
                                }

                                e.State = RequestState.Present;
                                break;
                            default:
                                _engine.Log(LogLevel.Error, $"Operation {CurrentOperation.Action} is not supported.");
                                // Only Install, Modify and Uninstall are handled for the MSIs; any
                                // other action cancels planning.
                                e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
                                break;
                        }
                    }                    
                    else
                    {
                        e.State = RequestState.None;
                    }
                    break;
                default:
                    _engine.Log(LogLevel.Error, "Package " + e.PackageId + " is not supported.");
                    e.Result = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Result.Cancel;
                    break;
            }
        }
       
        /// <summary>
        /// Triggered after each feature is calculated.<para/>
        /// For example: UiRobot, Robot, Productivity Feature.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnPlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {
            //not required right now
        }

        public void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            _engine.Log(LogLevel.Standard, $"ApplyComplete - Status: {e.Status}; Result: {e.Result}");
        }
        #endregion

        #endregion

        #region Extended public methods
        public void LogEvent(string eventName, string eventDetails)
        {
            _engine.Log(LogLevel.Verbose, eventName + ": " + eventDetails);
        }

        public void LogException(Exception exception)
        {
            _engine.Log(LogLevel.Error, $"{exception}");
        }

        /// <summary>
        /// Passes the space-separated product codes to the chain through `ProductCodesToUninstall`.
        /// `CurrentOperation` must already be set; `DetectBegin` clears this variable again.
        /// </summary>
        public void SetUninstallVariables()
        {
            _engine.StringVariables[ProductCodesToUninstallKey] = CurrentOperation.InstalledLocalizedCodes;
        }

        /// <summary>
        /// Each key overwrites any existing engine variable of the same name.
        /// </summary>
        public void SetVariables(Dictionary<string, string> additionalSettings)
        {
            foreach(var setting in additionalSettings)
            {
                _engine.StringVariables[setting.Key] = setting.Value;
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Used during detection, to compare with the package in the chain
        /// </summary>
        /// <param name="installedBundleId"></param>
        /// <param name="installedBundleDisplayVersion"></param>
        /// <returns>The state for the installed bundle</returns>
        public InstalledPackageState GetBundleStateByDisplayVersionCompare(string installedBundleId, SemanticVersion installedBundleDisplayVersion)
        {
            // The bundle's own id is passed as the bundled code. At equal display versions, an
            // installed bundle with the same id counts as this version, and one with a different
            // id counts as a localized build.
            var bundledDisplayVersion = new SemanticVersion(BundleDisplayVersion);
            return GetPackageStateByDisplayVersionCompare(
                installedBundleId,
                BundleId, 
                installedBundleDisplayVersion, 
                bundledDisplayVersion);
        }

        public SemanticVersion GetSemanticDisplayVersionFromRegistry(string productCode)
        {
            try
            {
                // Any registry failure is logged and becomes null, which
                // `Handle_18_3_OrLater_Upgrade` treats as having no registry entry.
                return RegistryTools.GetDisplayVersionByProductCode(productCode);
            }
            catch (Exception e)
            {
                _engine.Log(LogLevel.Error, $"{e}");
                return null;
            }
        }
        #endregion

        #region Private helper methods
        private void ResetVariables()
        {
            _engine.StringVariables[ProductCodesToUninstallKey] = string.Empty;
            _engine.StringVariables[BundleProductCodeKey] = string.Empty;
        }

        /// <summary>
        /// Computes a state for a package (e.g. bundle) that we propose for installation.
        /// Comparing accuracy exceeds x.y.z because the display version holds app store compatibility
        /// </summary>
        /// <param name="existingProductCode"></param>
        /// <param name="bundledProductCode"></param>
        /// <param name="installedDisplayVersion"></param>
        /// <param name="bundledPackageDisplayVersion"></param>
        /// <returns>Package state for bundle</returns>
        private InstalledPackageState GetPackageStateByDisplayVersionCompare(string existingProductCode, string bundledProductCode, SemanticVersion installedDisplayVersion, SemanticVersion bundledPackageDisplayVersion)
        {
            //detected bundle var contains display version
            var result = installedDisplayVersion.IsUpgradableTo(bundledPackageDisplayVersion);
            // Maps the comparison result to a package state. Example: installed 20.4.1 against
            // bundled 20.4.1 with equal product codes gives `BundleVersionInstalled`; differing
            // codes give `LocalizedBundleVersionInstalled`. Any other status throws.
            switch (result)
            {
                case SemanticVersion.UpgradeCheckStatus.SameVersion:
                    // Ordinal comparison is case-sensitive, so GUID strings that differ only in
                    // letter case count as different products.
                    if (string.CompareOrdinal(existingProductCode, bundledProductCode) == 0)
                    {
                        return InstalledPackageState.BundleVersionInstalled;
                    }

                    return InstalledPackageState.LocalizedBundleVersionInstalled;
                case SemanticVersion.UpgradeCheckStatus.DowngradeRequired:
                    return InstalledPackageState.Incompatible;
                case SemanticVersion.UpgradeCheckStatus.IsHigher:
                    return InstalledPackageState.HigherVersionInstalled;

                case SemanticVersion.UpgradeCheckStatus.IsLower:
                    return InstalledPackageState.LowerVersionInstalled;
                default:
                    throw new ArgumentOutOfRangeException(nameof(result));
            }
        }
        internal void SetRelatedBundleData(DetectRelatedBundleEventArgs e)
        {
            // `new Guid` requires the related bundle's product code to be a GUID string.
            _bootstrapperAppData.Data.InstalledProductCode = new Guid(e.ProductCode);
            _bootstrapperAppData.Data.InstalledVersion = e.Version;
        }
        private void Handle_18_3_OrLater_Upgrade(DetectRelatedMsiPackageEventArgs e)
        {
            var package = _bootstrapperAppData.Data.Packages[e.PackageId];
            var displayVersionInBundle = new SemanticVersion(package.DisplayVersion);
            var productCode = e.ProductCode;

            //DetectRelatedMsiPackage could fire before Bundle detection
            //IF the app is not installed or can be upgraded (version > bundled version)
            var operationVersion = e.Version.ToVersionByFieldCount(VersionExtensions.FieldCount.FIRST_THREE_FIELDS);
            var packageVersion = new Version(package.Version).ToVersionByFieldCount(VersionExtensions.FieldCount.FIRST_THREE_FIELDS);

            if (operationVersion < packageVersion)
            {
                package.CurrentState = InstalledPackageState.LowerVersionInstalled;
                return;
            }

            if (operationVersion > packageVersion)
            {
                package.CurrentState = InstalledPackageState.HigherVersionInstalled;
                return;
            }

            // At equal MSI versions, the display version stored in the registry is what tells
            // builds apart.
            var displayVersionFromEntry = GetSemanticDisplayVersionFromRegistry(productCode);

            //if there is no registry entry for the desired app to install + the 
            //bundle and app version are the same (apps differ only by patch, installer is the same)
            //=> we mark app for installation state change (in bundle rules)
            if (displayVersionFromEntry == null)
            {
                package.CurrentState = InstalledPackageState.BundleVersionInstalled;
                return;
            }

            package.CurrentState = GetPackageStateByDisplayVersionCompare(productCode, package.ProductCode, displayVersionFromEntry, displayVersionInBundle);
        }

        /// <summary>
        /// Used on UiPath STUDIO upgrades - the old one has a product feature that will be updated to newer version
        /// </summary>
        private void Handle_16_2_OrEarlier_Upgrade(string olderVersionProductCode)
        {
            // Queries Windows Installer for the older product by its product code.
            var product = new ProductInstallation(olderVersionProductCode);

            // Marks Studio only when the old product has `ProductFeature` installed locally;
            // otherwise the Studio state is unchanged.
            if (product.IsInstalled && product.Features.FirstOrDefault(f =>
                    f.FeatureName == ProductFeature)?.State == InstallState.Local)
            {
                _bootstrapperAppData.Data.Packages[StudioPackageId].CurrentState =
                    InstalledPackageState.Lower18_2VersionInstalled;
            }
        }

        /// <summary>
        /// Used on UiPath STUDIO upgrades - the old one has an ui robot feature that will be replaced with
        /// newer version's new robot feature. ORCHESTRATOR has a feature to perserv
        /// </summary>
        private void Handle_18_2_OrEarlier_Upgrade(string olderVersionProductCode)
        {
            var product = new ProductInstallation(olderVersionProductCode);

            if (product.IsInstalled)
            {
                var hasUiRobotFeature = product.Features.FirstOrDefault(f => f.FeatureName == RobotFeature)?.State ==
                                        InstallState.Local;
                var hasOrchestratorFeature = product.Features.FirstOrDefault(f => f.FeatureName == OrchestratorFeature)?.State ==
                                        InstallState.Local;
                var orchPackage = _bootstrapperAppData.Data.Packages[OrchestratorPackageId];

                if (hasOrchestratorFeature)
                {
                    // Uses the Orchestrator state already recorded by earlier detection callbacks,
                    // so the outcome depends on the order in which the engine reports packages.
                    if (OrchestratorForbiddenUpgrades.Contains(orchPackage.CurrentState))
                    {
                        throw new InvalidUpgradeException();
                    }

                    orchPackage.CurrentState = InstalledPackageState.Lower18_2VersionInstalled;
                }

                // A locally installed Robot feature marks Studio for the pre-18.2 upgrade path.
                if (hasUiRobotFeature)
                {
                    _bootstrapperAppData.Data.Packages[StudioPackageId].CurrentState =
                        InstalledPackageState.Lower18_2VersionInstalled;
                }
            }
        }

        /// <summary>
        /// Copies the per-package display versions from bundle variables into the package records
        /// so detection can compare them.
        /// </summary>
        private void FillInDisplayVersions()
        {
            _bootstrapperAppData.Data.Packages[StudioPackageId].DisplayVersion =
                _engine.StringVariables[StudioDisplayVersionKey];

            _bootstrapperAppData.Data.Packages[OrchestratorPackageId].DisplayVersion =
                _engine.StringVariables[OrchestratorDisplayVersionKey];

            _bootstrapperAppData.Data.Packages[DriverPackageId].DisplayVersion =
                _engine.StringVariables[DriverDisplayVersionKey];
        }
        #endregion
    }
}
