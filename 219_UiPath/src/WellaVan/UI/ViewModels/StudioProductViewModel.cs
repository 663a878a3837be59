/*
 * Holds the installer choices for the Studio and Robot package and turns them into the input for
 * its MSI. Defaults come from PopulateDefaults, or from InstalledFeatures when an existing
 * installation is read back. DetermineRequestedFeatures maps each user flag to a Local or Absent
 * feature state. GetMsiPackageProperties joins those states into add and remove lists next to the
 * parameters file path and service URL. GetMsiParametersFileData supplies key/value settings only
 * for a fresh install. Install and upgrade are blocked while Orchestrator is older than 18.2, and
 * validation adds Excel and Edge checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Prism.Commands;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using UiPath.Common;
using UiPath.Common.Validations;

namespace WellaVan.UI.ViewModels
{
    public class StudioProductViewModel : ProductViewModel
    {

        /// <summary>
        /// Passed to the base constructor and assigned again to MsiName in this constructor, so
        /// both paths use this name.
        /// </summary>
        private const string MsiFileName = "UiPathStudio.msi";
        private const string ImageName = "StudioIcon";
        private const string InstallConfigurationWizardPageName = "studioInstallConfigurationPage";
        private const string UpgradeConfigurationWizardPageName = "studioUpgradeConfigurationPage";
        private const string DefaultInstallationFolder = "UiPath\\Studio";

        /// <summary>
        /// These strings are used both to read InstalledFeatures and as keys in RequestedFeatures.
        /// Changing one changes both what is detected and what is requested.
        /// </summary>
        private const string DesktopFeatureName = "DesktopFeature";
        private const string RobotFeatureName = "Robot";
        private const string RegisterServiceFeatureName = "RegisterService";
        private const string StudioFeatureName = "Studio";
        private const string PackagesFeatureName = "Packages";
        private const string StartupLauncherFeatureName = "StartupLauncher";
        private const string JavaBridgeFeatureName = "JavaBridge";
        private const string ChromeExtensionFeatureName = "ChromeExtension";
        private const string EdgeExtensionFeatureName = "EdgeExtension";
        private const string JavaScriptAddOnFeatureName = "JavaScriptAddOn";
        private const string CitrixClientFeatureName = "CitrixClient";
        private const string StudioXFeatureName = "ExcelAddin";
        private const string UseLegacyTrayFeatureName = "UseLegacyTray";

        /// <summary>
        /// Package property key whose value is MsiParametersFilePath, which tells the MSI where the
        /// parameters file lives.
        /// </summary>
        private const string StudioParametersFileKey = "STUDIO_PARAMETERS_FILE";

        /// <summary>
        /// Keys of the dictionary built by GetMsiParametersFileData; they are written only for
        /// LaunchAction.Install.
        /// </summary>
        private const string LicenseCodePropertyName = "CODE";
        private const string InstallationPathPropertyName = "APPLICATIONFOLDER";
        private const string OrchestratorConnectionStringPropertyName = "CONNECTIONSTRING";
        private const string OrchestratorServiceUrlPropertyName = "SERVICE_URL";
        private const string NugetOptionsPropertyName = "NUGET_OPTIONS";
        private const string NugetCustomFieldsPropertyName = "CUSTOM_NUGET_FEEDS";
        private const string EnforceSignedExecutionPropertyName = "ENFORCE_SIGNED_EXECUTION";
        private const string DisableSecuredXAMLsPropertyName = "DISABLE_SECURE_XAML";
        private const string TelemetryEnabledPropertyName = "TELEMETRY_ENABLED";
        private const string CustomPackagesFolderPropertyName = "PACKAGES_FOLDER";

        /// <summary>
        /// Set once in the constructor and never changed. It feeds UpgradeDisabled, InstallDisabled
        /// and both command enable checks.
        /// </summary>
        private InstalledPackageState _orchestratorState;

        private string _installationPath;

        private bool _startRobotInTray;
        private bool _installStudioX;
        private bool _useLegacyTray;

        private StudioInstallationType _selectedInstallationType;
        /// <summary>
        /// The installation type detected from installed features. AllowServiceUrlAtUpgrade
        /// compares it with the user's new choice.
        /// </summary>
        private StudioInstallationType _currentVersionInstallationType;
        private StudioProductsToInstall _selectedProductsToInstall;

        private bool _installJavaBridge;
        private bool _installChromeExtension;
        private bool _installEdgeExtension;
        private bool _installJavaScriptAddOn;
        private bool _installCitrixClient;

        private bool _installLocalActivities;
        private bool _disableOnlineFeeds;
        private bool _enforceSignedExecution;
        private bool _disableSecuredXAMLs;
        private bool _disableTelemetry;
        private bool _installCustomNugetFeeds;

        private ObservableCollection<NugetFieldViewModel> _nugetCustomFields;
        private string _packagesPath;
        private string _orchestratorConnectionString;
        private string _orchestratorServiceUrl;

        private string _licenseCode;

        private string _robotReleaseNotesLink;

        public StudioProductViewModel(
            string itemName,
            string description,
            string headerText,
            InstalledPackageState installedPackageState,
            string version,
            string releaseNotesLink,
            BootstrapperApplication bootstrapper,
            InstallManager installManager,
            IInteractionService interactionService,
            MainWindowViewModel mainWindowViewModel,
            CultureInfo currentCulture,
            InstalledPackageState orchestratorState,
            string robotReleaseNotesLink) :
            base(
                itemName,
                ImageName,
                description,
                headerText,
                MsiFileName,
                installedPackageState,
                version,
                releaseNotesLink,
                bootstrapper,
                installManager,
                interactionService,
                mainWindowViewModel,
                currentCulture)
        {
            RobotReleaseNotesLink = robotReleaseNotesLink;
            this.InstallConfigurationPageName = InstallConfigurationWizardPageName;
            this.UpgradeConfigurationPageName = UpgradeConfigurationWizardPageName;
            this.ProductCategory = ProductCategory.Product;
            this.MsiName = MsiFileName;
            _orchestratorState = orchestratorState;
            // Both commands' can-execute checks read the private Can...Enabled properties, whose
            // change notifications are raised from the InstalledPackageState setter.
            this.UpgradeConfigureCommand = new DelegateCommand(
                () => { this.GoToConfiguration(true); },
                () => this.CanUpgradeStudioEnabled);
            this.InstallConfigureCommand = new DelegateCommand(
                () => { this.GoToInstallConfiguration(); },
                () => this.CanInstallStudioEnabled);

            // Runs last, after _orchestratorState and the page names are set. Every user-facing
            // option therefore starts from a known value.
            PopulateDefaults();
        }

        protected override void PopulateDefaults()
        {
            // Despite the variable name, this is the Program Files (x86) folder. On a usual 64-bit
            // Windows the default becomes "C:\Program Files (x86)\UiPath\Studio".
            var commonFilesPath = System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.ProgramFilesX86);
            this.InstallationPath = Path.Combine(commonFilesPath, DefaultInstallationFolder);
            this.PackagesPath = string.Empty;

            this.InstallJavaBridge = false;
            this.InstallCitrixClient = false;
            this.InstallChromeExtension = false;
            this.InstallEdgeExtension = false;
            // Of the browser and add-on features, JavaScriptAddOn is the only one on by default.
            this.InstallJavaScriptAddOn = true;
            this.DisableSecuredXAMLs = false;

            this.InstallLocalActivities = true;
            this.InstallCustomNugetFeeds = true;
            this.StartRobotInTray = false;
            this.InstallStudioX = false;
            this.UseLegacyTray = false;
            this.DisableOnlineFeeds = false;
            this.EnforceSignedExecution = false;
            this.DisableTelemetry = false;

            this.LicenseCode = string.Empty;
            this.OrchestratorConnectionString = string.Empty;
            this.OrchestratorServiceUrl = string.Empty;

            // This setter also empties both Orchestrator fields, so the two empty assignments
            // above are repeated here.
            this.SelectedInstallationType = StudioInstallationType.RobotAsAService;
            this.SelectedProductsToInstall = StudioProductsToInstall.StudioAndRobot;

            // Replaces any earlier collection. With no entries, the custom feeds value later joins
            // to an empty string.
            this.NugetCustomFields = new ObservableCollection<NugetFieldViewModel>();
        }

        public StudioInstallationType CurrentVersionInstallationType
        {
            get => this._currentVersionInstallationType;
            set
            {
                SetProperty(ref _currentVersionInstallationType, value);
                // AllowServiceUrlAtUpgrade depends on this value and on SelectedInstallationType,
                // so both setters raise it.
                RaisePropertyChanged(nameof(AllowServiceUrlAtUpgrade));
            }
        }

        public StudioInstallationType SelectedInstallationType
        {
            get => this._selectedInstallationType;
            set
            {
                SetProperty(ref this._selectedInstallationType, value);
                RaisePropertyChanged(nameof(IsRobotServiceMode));
                RaisePropertyChanged(nameof(AllowServiceUrlAtUpgrade));

                // Both Orchestrator fields are cleared on every set, even when the same type is
                // set again. Values entered before switching modes, or before
                // PopulateFromInstalledFeatures runs, are lost.
                OrchestratorConnectionString = string.Empty;
                OrchestratorServiceUrl = string.Empty;
            }
        }

        public StudioProductsToInstall SelectedProductsToInstall
        {
            get => this._selectedProductsToInstall;
            set
            {
                SetProperty(ref this._selectedProductsToInstall, value);
                // InstallStudioX is not reset when switching to RobotOnly. Instead,
                // DetermineRequestedFeatures and CheckStudioXPrerequisites both check
                // AllowStudioXInstall before using it.
                this.RaisePropertyChanged(nameof(AllowStudioXInstall));
            }
        }

        public bool AllowStudioXInstall =>
            this.SelectedProductsToInstall == StudioProductsToInstall.StudioAndRobot;

        [ValidateChildren]
        public ObservableCollection<NugetFieldViewModel> NugetCustomFields
        {
            get => this._nugetCustomFields;
            set => this.SetProperty(ref this._nugetCustomFields, value);
        }

        [Display(Name = nameof(Resources.InstallationPath),
            ResourceType = typeof(Resources))]
        [Required(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.MandatoryFieldError))]
        [DirectoryPath(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.InvalidPathError))]
        public string InstallationPath
        {
            get => this._installationPath;
            set => this.SetProperty(ref this._installationPath, value);
        }

        [Display(Name = nameof(Resources.CustomPackagesPath),
            ResourceType = typeof(Resources))]
        [DirectoryPath(
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.InvalidPathError),
            AllowEmptyStrings = true)]
        public string PackagesPath
        {
            get => this._packagesPath;
            set => this.SetProperty(ref this._packagesPath, value);
        }

        /// <summary>
        /// The Uri rule is tied to IsRobotServiceMode being true and accepts an empty string.
        /// GetMsiParametersFileData writes this value only in service mode.
        /// </summary>
        [Display(Name = nameof(Resources.OrchestratorConnectionString),
            ResourceType = typeof(Resources))]
        [Uri(
            DependentPropertyName = nameof(IsRobotServiceMode),
            TargetValue = true,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.InvalidUrlError),
            AllowEmptyStrings = true)]
        public string OrchestratorConnectionString
        {
            get => this._orchestratorConnectionString;
            set => this.SetProperty(ref this._orchestratorConnectionString, value);
        }

        /// <summary>
        /// The Uri rule is tied to IsRobotServiceMode being false and accepts an empty string. The
        /// package properties carry this value only outside service mode.
        /// </summary>
        [Display(Name = nameof(Resources.OrchestratorServiceUrl),
            ResourceType = typeof(Resources))]
        [Uri(
            DependentPropertyName = nameof(IsRobotServiceMode),
            TargetValue = false,
            ErrorMessageResourceType = typeof(Resources),
            ErrorMessageResourceName = nameof(Resources.InvalidUrlError),
            AllowEmptyStrings = true)]
        [ValidateAtUpgrade]
        public string OrchestratorServiceUrl
        {
            get => this._orchestratorServiceUrl;
            set => this.SetProperty(ref this._orchestratorServiceUrl, value);
        }

        public string RobotReleaseNotesLink
        {
            get => this._robotReleaseNotesLink;
            set => this.SetProperty(ref this._robotReleaseNotesLink, value);
        }

        public string LicenseCode
        {
            get => this._licenseCode;
            set => this.SetProperty(ref this._licenseCode, value);
        }

        public bool StartRobotInTray
        {
            get => this._startRobotInTray;
            set => this.SetProperty(ref this._startRobotInTray, value);
        }

        public bool InstallStudioX
        {
            get => this._installStudioX;
            set => this.SetProperty(ref this._installStudioX, value);
        }

        public bool UseLegacyTray
        {
            get => this._useLegacyTray;
            // The explicit name "UseLegacyTray" matches the property name, so the change
            // notification reaches bindings. Changing the constant would silently break them.
            set => this.SetProperty(ref this._useLegacyTray, value, UseLegacyTrayFeatureName);
        }

        public bool InstallJavaBridge
        {
            get => this._installJavaBridge;
            set => this.SetProperty(ref this._installJavaBridge, value);
        }

        public bool InstallChromeExtension
        {
            get => this._installChromeExtension;
            set => this.SetProperty(ref this._installChromeExtension, value);
        }

        public bool InstallEdgeExtension
        {
            get => this._installEdgeExtension;
            set => this.SetProperty(ref this._installEdgeExtension, value);
        }

        public bool InstallJavaScriptAddOn
        {
            get => this._installJavaScriptAddOn;
            set => this.SetProperty(ref this._installJavaScriptAddOn, value);
        }

        public bool InstallCitrixClient
        {
            get => this._installCitrixClient;
            set => this.SetProperty(ref this._installCitrixClient, value);
        }

        public bool InstallLocalActivities
        {
            get => this._installLocalActivities;
            set => this.SetProperty(ref this._installLocalActivities, value);
        }

        public bool DisableOnlineFeeds
        {
            get => this._disableOnlineFeeds;
            set => this.SetProperty(ref this._disableOnlineFeeds, value);
        }

        public bool EnforceSignedExecution
        {
            get => this._enforceSignedExecution;
            set => this.SetProperty(ref this._enforceSignedExecution, value);
        }

        public bool DisableSecuredXAMLs
        {
            get => this._disableSecuredXAMLs;
            set => this.SetProperty(ref this._disableSecuredXAMLs, value);
        }

        public bool DisableTelemetry
        {
            get => this._disableTelemetry;
            set => this.SetProperty(ref this._disableTelemetry, value);
        }

        public bool InstallCustomNugetFeeds
        {
            get => this._installCustomNugetFeeds;
            set => this.SetProperty(ref this._installCustomNugetFeeds, value);
        }

        /// <summary>
        /// Blocked only when both Studio and Orchestrator are below 18.2. Example: Studio absent
        /// with an old Orchestrator is caught by InstallDisabled instead.
        /// </summary>
        public override bool UpgradeDisabled => this.InstalledPackageState == InstalledPackageState.Lower18_2VersionInstalled
                                                && this._orchestratorState == InstalledPackageState.Lower18_2VersionInstalled;

        public override string UpgradeDisabledReason => GetStringForSelectedCulture(nameof(Resources.UpradeOrchestratorFirst));

        public bool IsRobotServiceMode => this.SelectedInstallationType == StudioInstallationType.RobotAsAService;
        /// <summary>
        /// True only when moving from service mode, as detected, to user mode. Example: detected
        /// RobotAsAService and selected UserMode gives true; UserMode to UserMode gives false.
        /// </summary>
        public bool AllowServiceUrlAtUpgrade => this.SelectedInstallationType ==
                                                StudioInstallationType.UserMode &&
                                                this.CurrentVersionInstallationType ==
                                                StudioInstallationType.RobotAsAService;

        public override bool InstallDisabled =>
            this.InstalledPackageState == InstalledPackageState.Absent &&
            this._orchestratorState == InstalledPackageState.Lower18_2VersionInstalled;

        public override string InstallDisabledReason => GetStringForSelectedCulture(nameof(Resources.UpradeOrchestratorFirst));

        /// <summary>
        /// Always passes, so no prerequisite ever blocks this product at this step; the Excel and
        /// Edge checks run in validation instead.
        /// </summary>
        protected override bool ValidatePrerequisites()
        {
            return true;
        }
        
        protected override void PopulateFromInstalledFeatures(bool forUpgrade)
        {
            // Service mode is inferred only from the RegisterService feature. This setter also
            // clears both Orchestrator fields.
            this.SelectedInstallationType = this.InstalledFeatures.Contains(RegisterServiceFeatureName) 
                    ? StudioInstallationType.RobotAsAService 
                    : StudioInstallationType.UserMode;

            this.SelectedProductsToInstall = this.InstalledFeatures.Contains(StudioFeatureName) 
                ? StudioProductsToInstall.StudioAndRobot 
                : StudioProductsToInstall.RobotOnly;

            // Must follow the SelectedInstallationType assignment so the recorded current type
            // equals what was just detected.
            this.CurrentVersionInstallationType = this.SelectedInstallationType;

            this.InstallLocalActivities = this.InstalledFeatures.Contains(PackagesFeatureName);
            this.StartRobotInTray = this.InstalledFeatures.Contains(StartupLauncherFeatureName);
            this.InstallStudioX = this.InstalledFeatures.Contains(StudioXFeatureName);
            // When populating for an upgrade, the legacy tray is always off regardless of what is
            // installed. Otherwise it mirrors the installed feature.
            this.UseLegacyTray = !forUpgrade && this.InstalledFeatures.Contains(UseLegacyTrayFeatureName);

            this.InstallJavaBridge = this.InstalledFeatures.Contains(JavaBridgeFeatureName);
            this.InstallChromeExtension = this.InstalledFeatures.Contains(ChromeExtensionFeatureName);
            this.InstallEdgeExtension = this.InstalledFeatures.Contains(EdgeExtensionFeatureName);
            this.InstallJavaScriptAddOn = this.InstalledFeatures.Contains(JavaScriptAddOnFeatureName);
            this.InstallCitrixClient = this.InstalledFeatures.Contains(CitrixClientFeatureName);

            try
            {
                // InstalledLanguageCode is read as a numeric culture id, for example "1033" gives
                // en-US. A non-numeric code or an unknown id throws, the error is swallowed, and
                // SelectedCulture keeps its previous value.
                this.SelectedCulture = new CultureInfo(Convert.ToInt32(this.InstalledLanguageCode));
            }
            catch
            {
            }
        }

        protected override void DetermineRequestedFeatures()
        {
            // Clearing first means each call leaves exactly the entries below, each set explicitly
            // to Local or Absent. Desktop and Robot are always Local.
            this.RequestedFeatures.Clear();
            this.RequestedFeatures[DesktopFeatureName] = FeatureState.Local;
            this.RequestedFeatures[RobotFeatureName] = FeatureState.Local;
            this.RequestedFeatures[RegisterServiceFeatureName] =
                this.IsRobotServiceMode ? FeatureState.Local : FeatureState.Absent;

            this.RequestedFeatures[StudioFeatureName] =
                this.SelectedProductsToInstall == StudioProductsToInstall.StudioAndRobot
                    ? FeatureState.Local
                    : FeatureState.Absent;

            this.RequestedFeatures[PackagesFeatureName] =
                this.InstallLocalActivities ? FeatureState.Local : FeatureState.Absent;
            this.RequestedFeatures[StartupLauncherFeatureName] =
                this.StartRobotInTray ? FeatureState.Local : FeatureState.Absent;
            // Local only when StudioAndRobot is selected and InstallStudioX is set. Example:
            // RobotOnly with InstallStudioX still true gives Absent.
            this.RequestedFeatures[StudioXFeatureName] =
                this.AllowStudioXInstall && this.InstallStudioX ? FeatureState.Local : FeatureState.Absent;
            this.RequestedFeatures[UseLegacyTrayFeatureName] =
                this.UseLegacyTray ? FeatureState.Local : FeatureState.Absent;

            this.RequestedFeatures[JavaBridgeFeatureName] =
                this.InstallJavaBridge ? FeatureState.Local : FeatureState.Absent;
            this.RequestedFeatures[ChromeExtensionFeatureName] =
                this.InstallChromeExtension ? FeatureState.Local : FeatureState.Absent;
            this.RequestedFeatures[EdgeExtensionFeatureName] =
                this.InstallEdgeExtension ? FeatureState.Local : FeatureState.Absent;
            this.RequestedFeatures[JavaScriptAddOnFeatureName] =
                this.InstallJavaScriptAddOn ? FeatureState.Local : FeatureState.Absent;
            this.RequestedFeatures[CitrixClientFeatureName] =
                this.InstallCitrixClient ? FeatureState.Local : FeatureState.Absent;
        }

        protected override Dictionary<string, string> GetMsiParametersFileData()
        {
            // Only a fresh install gets parameters; Modify and every other action get an empty
            // dictionary.
            if (this.CurrentAction != LaunchAction.Install)
                return new Dictionary<string, string>();

            return new Dictionary<string, string>
            {
                { LicenseCodePropertyName, this.LicenseCode },
                { InstallationPathPropertyName, this.InstallationPath },
                { OrchestratorConnectionStringPropertyName,
                    this.IsRobotServiceMode ? this.OrchestratorConnectionString : string.Empty },
                { NugetOptionsPropertyName, this.DisableOnlineFeeds ? "DisableOnlineFeeds" : string.Empty },
                { NugetCustomFieldsPropertyName, this.InstallCustomNugetFeeds ? string.Join(";", this.NugetCustomFields.Select(n => $"{n.Name},{n.Url}")) : string.Empty},
                { EnforceSignedExecutionPropertyName, this.EnforceSignedExecution ? "1" : ""},
                { DisableSecuredXAMLsPropertyName, this.DisableSecuredXAMLs ? "1" : ""},
                { TelemetryEnabledPropertyName, this.DisableTelemetry ? "0" : ""},
                { CustomPackagesFolderPropertyName, this.PackagesPath}
            };
        }

        protected override Dictionary<string, string> GetMsiPackageProperties()
        {
            // Reads RequestedFeatures, so DetermineRequestedFeatures must already have run for the
            // current choices, or stale states are sent.
            var properties = base.GetMsiPackageProperties();
            properties[StudioParametersFileKey] = this.MsiParametersFilePath;
            // Every Local feature goes into one comma-separated list, for example
            // "DesktopFeature,Robot,RegisterService,Studio,...", in the dictionary's enumeration
            // order.
            properties[FeaturesAddLocalKey] = string.Join(
                ",",
                this.RequestedFeatures.Where(f => f.Value == FeatureState.Local).Select(f => f.Key));

            // A remove list is sent only on Modify, so that deselected features are taken off an
            // existing install.
            if (this.CurrentAction == LaunchAction.Modify)
            {
                properties[FeaturesRemoveKey] = string.Join(
                    ",",
                    this.RequestedFeatures.Where(f => f.Value == FeatureState.Absent).Select(f => f.Key));
                // On Modify, the service URL is sent only when switching from service mode to user
                // mode with a non-blank URL. In that case IsRobotServiceMode is false, so the URL
                // itself is written.
                if (this.AllowServiceUrlAtUpgrade &&
                    !string.IsNullOrWhiteSpace(this.OrchestratorServiceUrl))
                {
                    properties[OrchestratorServiceUrlPropertyName] =
                        this.IsRobotServiceMode ? string.Empty : this.OrchestratorServiceUrl;
                }
            }
            else 
            {
                // For every other action the key is always written: empty in service mode,
                // otherwise the URL, which may be empty.
                properties[OrchestratorServiceUrlPropertyName] =
                    this.IsRobotServiceMode ? string.Empty : this.OrchestratorServiceUrl;
            }

            return properties;
        }

        public override InstalledPackageState InstalledPackageState
        {
            get => base.InstalledPackageState;
            set
            {
                // The base value is stored first so that the four dependent properties raised
                // below read the new state.
                base.InstalledPackageState = value;
                this.RaisePropertyChanged(nameof(UpgradeDisabled));
                this.RaisePropertyChanged(nameof(CanUpgradeStudioEnabled));
                this.RaisePropertyChanged(nameof(InstallDisabled));
                this.RaisePropertyChanged(nameof(CanInstallStudioEnabled));

            }
        }
        protected override void PerformCustomValidation()
        {
            // Runs for both install and upgrade validation, adding messages to ValidationErrors
            // rather than throwing.
            CheckStudioXPrerequisites(); 
            CheckEdgePrerequisites();
        }

        protected override void PerformCustomUpgradeValidation()
        {
            CheckStudioXPrerequisites();
            CheckEdgePrerequisites();
        }

        private void CheckStudioXPrerequisites()
        {
            if (this.AllowStudioXInstall && this.InstallStudioX)
            {
                // Any version not above 0 is treated as Excel missing. The check is skipped
                // entirely when StudioX will not be installed.
                if (!(new ExcelAddinValidator().GetInstalledExcelVersion() > 0))
                    ValidationErrors.Add(Resources.ExcelMissing);
            }
        }
        private void CheckEdgePrerequisites()
        {
            if(this.InstallEdgeExtension)
            {
                // The validator fills this value through the ref parameter, and its LocalizedValue
                // becomes the error text.
                LocalizedString dummy = default;
                if (!new EdgeValidator().IsEdgeChromiumInstalled(ref dummy))
                    ValidationErrors.Add(dummy.LocalizedValue);
            }
        }

        /// <summary>
        /// Combines the base CanUpgrade flag with the Orchestrator version check.
        /// UpgradeConfigureCommand uses it as its can-execute check.
        /// </summary>
        private bool CanUpgradeStudioEnabled => this.CanUpgrade &&
                                                this._orchestratorState !=
                                                InstalledPackageState.Lower18_2VersionInstalled;

        private bool CanInstallStudioEnabled => this.CanInstall &&
                                                this._orchestratorState !=
                                                InstalledPackageState.Lower18_2VersionInstalled;

        /// <summary>
        /// Builds a fresh sequence on every read, with one EnumMember per enum value in value
        /// order.
        /// </summary>
        public IEnumerable<EnumMember> AllStudioInstallationTypes =>
            Enum.GetValues(typeof(StudioInstallationType))
                .Cast<StudioInstallationType>()
                .Select(e => new EnumMember(e));

        public IEnumerable<EnumMember> AllStudioProductsToInstall =>
            Enum.GetValues(typeof(StudioProductsToInstall))
                .Cast<StudioProductsToInstall>()
                .Select(e => new EnumMember(e));
    }
}
