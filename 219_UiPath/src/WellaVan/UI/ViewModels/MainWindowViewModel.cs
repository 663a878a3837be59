/*
 * Drives the installer's main window by subscribing to the WiX Burn bootstrapper's detect, plan,
 * execute and apply events, handing most of them to InstallManager and turning the results into
 * bindable state. Detection first clears InstallManager.ExistingBundleRequiresUninstall and may
 * then set it, and PlanRelatedBundle later reads it to decide whether an older bundle is removed.
 * When detection completes, the Studio, Orchestrator and remote runtime states copied from
 * InstallManager rebuild three product view models, and the available and installed product and
 * tool lists are filtered from those. InstallationStatus carries the progress text and also
 * defines IsBusy. A culture change switches the thread and localization cultures, then rebuilds
 * the products and re-raises the documentation links. When apply completes, an uninstall closes
 * the UI and any other action runs detection again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Mvvm;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.Components;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Exceptions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Common;
using UiPath.Common.Providers;
using UiPath.Common.Versioning;
using WellaVan.UI.ViewModels.Orchestrator;
using WPFLocalizeExtension.Engine;

namespace WellaVan.UI.ViewModels
{
    /// <summary>
    /// MEF export with a NonShared policy, so each import of this view model through the container
    /// gets its own instance.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MainWindowViewModel : BindableBase, IClosing
    {

        public static readonly string[] BetaCultures = { };
        /// <summary>
        /// Each entry is a language-region tag whose two-letter language appears twice in
        /// AvailableCultureNames (es and pt), so the language code alone does not pick one of them.
        /// </summary>
        public static readonly string[] CountrySpecificCultures = { "es-ES", "es-MX", "pt-BR", "pt-PT" };
        protected const string DefaultCultureName = "en-US";

        /// <summary>
        /// The order matters: GetMostRelatedCulture takes the first entry whose language matches,
        /// so es-ES wins over es-MX and pt-BR wins over pt-PT.
        /// </summary>
        protected static readonly string[] AvailableCultureNames =
        {
            "de-DE", "en-US", "es-ES", "es-MX", "fr-FR", "ja-JP", "ko-KR", "pt-BR", "pt-PT", "ru-RU", "tr-TR", "zh-CN"
        };

        private IInteractionService _interactionService;
        private BootstrapperApplication _bootstrapper;
        private InstallManager _installManager;

        private string _selectedPageName;

        public string SelectedPageName
        {
            get
            {
                return _selectedPageName;
            }

            set
            {
                SetProperty(ref _selectedPageName, value);
            }
        }

        /// <summary>
        /// Every state starts as Absent until DetectComplete copies the detected values from
        /// InstallManager.
        /// </summary>
        protected InstalledPackageState _studioState = InstalledPackageState.Absent;
        protected InstalledPackageState _orchestratorState = InstalledPackageState.Absent;
        protected InstalledPackageState _driverState = InstalledPackageState.Absent;

        public virtual InstalledPackageState StudioState
        {
            get { return _studioState; }
            set
            {
                // Prism's SetProperty returns true only when the value really changed, so
                // assigning the same state again does not rebuild the product view models.
                if( SetProperty(ref _studioState, value) )
                {
                    BuildProductsCollection();
                }
            }
        }

        public InstalledPackageState OrchestratorState
        {
            get { return _orchestratorState; }
            set
            {
                if( SetProperty(ref _orchestratorState, value) )
                {
                    BuildProductsCollection();
                }
            }
        }

        public InstalledPackageState DriverState
        {
            get { return _driverState; }
            set
            {
                if( SetProperty(ref _driverState, value) )
                {
                    BuildProductsCollection();
                }
            }
        }

        /// <summary>
        /// Busy means some status text is present. Clearing InstallationStatus to null or empty is
        /// the only way to leave the busy state.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return !string.IsNullOrEmpty(InstallationStatus);
            }
        }

        private string _installationStatus;

        public string InstallationStatus
        {
            get
            {
                return _installationStatus;
            }

            set
            {
                SetProperty(ref _installationStatus, value);
                // IsBusy has no setter, so its change notification is raised here on every
                // assignment, even when SetProperty saw no change.
                RaisePropertyChanged(nameof(IsBusy));
            }
        }

        public virtual string BundleDisplayVersion
        {
            get
            {
                // Falls back to an empty string when no InstallManager was supplied, as happens
                // with the protected constructor.
                return _installManager?.BundleDisplayVersion ?? "";
            }
        }

        public virtual string BundleFooterDisplayVersion
        {
            get
            {
                // Parses the bundle display version as a semantic version, keeps only its release
                // part, and formats it through FTReleaseVersion for the footer.
                return new FTReleaseVersion(new SemanticVersion(_installManager?.BundleDisplayVersion).ReleaseVersion).ThreeFiguresVersion.ToString(2);
            }
        }

        private bool _isLicenseAccepted;

        public bool IsLicenseAccepted
        {
            get
            {
                return _isLicenseAccepted;
            }

            set
            {
                SetProperty(ref _isLicenseAccepted, value);
            }
        }

        private bool _uninstallingBundle;

        public bool UninstallingBundle
        {
            get
            {
                return _uninstallingBundle;
            }

            set
            {
                SetProperty(ref _uninstallingBundle, value);
            }
        }

        public virtual bool IsUninstallRequest
        {
            get
            {
                return _installManager.IsUninstallRequest;
            }
        }

        public virtual bool IsChangeRequest
        {
            get
            {
                return _installManager.IsChangeRequest;
            }
        }

        /// <summary>
        /// The license page is offered only for a fresh run, meaning neither an uninstall nor a
        /// change of an existing installation.
        /// </summary>
        public virtual bool IsLicensePageAccessible
        {
            get
            {
                return !IsUninstallRequest && !IsChangeRequest;
            }
        }

        private IEnumerable<CultureInfo> _availableCultures;

        public IEnumerable<CultureInfo> AvailableCultures
        {
            get
            {
                // Caches the LINQ query, not a list. Because Select is deferred, each enumeration
                // builds new CultureInfo objects from AvailableCultureNames.
                return _availableCultures ?? (_availableCultures = AvailableCultureNames.Select(cn => new CultureInfo(cn)));
            }
        }

        private CultureInfo _currentCulture;

        public CultureInfo CurrentCulture
        {
            get
            {
                return _currentCulture;
            }

            set
            {
                SetProperty(ref _currentCulture, value);
                // UpdateExtensionCulture runs before the rebuild, so the thread culture has
                // already switched when the product view models are built again with Resources
                // strings.
                UpdateExtensionCulture(value);

                BuildProductsCollection();

                // Raised so bindings read the links again after the culture switch. Two of these
                // are also raised inside UpdateExtensionCulture.
                RaisePropertyChanged(nameof(StudioDocumentationLink ));
                RaisePropertyChanged(nameof(StudioXDocumentationLink));
                RaisePropertyChanged(nameof(RobotDocumentationLink));
                RaisePropertyChanged(nameof(OrchestratorDocumentationLink));
                RaisePropertyChanged(nameof(ActivitiesDocumentationLink));
                RaisePropertyChanged(nameof(OrchestratorDocumentationTelemetryLink));
                RaisePropertyChanged(nameof(OrchestratorDocumentationInsightsLink));
            }
        }

        /// <summary>
        /// Holds the three view models from the last BuildProductsCollection call. It stays null
        /// until the first rebuild.
        /// </summary>
        private ObservableCollection<ProductViewModel> AllItems { get; set; }
        public StudioProductViewModel StudioViewModel
        {
            get; set;
        }

        public OrchestratorProductViewModel OrchestratorViewModel
        {
            get; set;
        }

        public DriverProductViewModel DriverViewModel
        {
            get; set;
        }

        /// <summary>
        /// The four list getters split AllItems by two tests, whether the state is Absent and
        /// whether the category is Product, so each item lands in exactly one list. Each read
        /// returns a new collection, so editing it does not change AllItems.
        /// </summary>
        public ObservableCollection<ProductViewModel> AvailableProducts
        {
            get
            {
                return new ObservableCollection<ProductViewModel>(AllItems?.Where(p => p.InstalledPackageState == InstalledPackageState.Absent && p.ProductCategory == ProductCategory.Product));
            }
        }

        public ObservableCollection<ProductViewModel> InstalledProducts
        {
            get
            {
                return new ObservableCollection<ProductViewModel>(AllItems?.Where(p => p.InstalledPackageState != InstalledPackageState.Absent && p.ProductCategory == ProductCategory.Product));
            }
        }

        public ObservableCollection<ProductViewModel> AvailableTools
        {
            get
            {
                return new ObservableCollection<ProductViewModel>(AllItems?.Where(p => p.InstalledPackageState == InstalledPackageState.Absent && p.ProductCategory != ProductCategory.Product));
            }
        }

        public ObservableCollection<ProductViewModel> InstalledTools
        {
            get
            {
                return new ObservableCollection<ProductViewModel>(AllItems?.Where(p => p.InstalledPackageState != InstalledPackageState.Absent && p.ProductCategory != ProductCategory.Product));
            }
        }

        /// <summary>
        /// Built fresh on every read. BuildProductsCollection raises a change for this property and
        /// for AllTools so bindings query the filters again.
        /// </summary>
        public ProductContainerViewModel AllProducts
        {
            get
            {
                return new ProductContainerViewModel{ Available = AvailableProducts, Installed = InstalledProducts };
            }
        }

        public ProductContainerViewModel AllTools
        {
            get
            {
                return new ProductContainerViewModel { Available = AvailableTools, Installed = InstalledTools };
            }
        }

        public virtual string UiPathStudioName
        {
            get
            {
                // The msi names are package ids passed to InstallManager, which looks up the title
                // and versions below.
                return _installManager?.GetPackageDisplayTitle("UiPathStudio.msi");
            }
        }

        public virtual Version StudioVersion
        {
            get
            {
                return _installManager?.GetPackageVersion("UiPathStudio.msi");
            }
        }

        public virtual Version OrchestratorVersion
        {
            get
            {
                return _installManager?.GetPackageVersion("UiPathOrchestrator.msi");
            }
        }

        public virtual Version RemoteRuntimeVersion
        {
            get
            {
                return _installManager?.GetPackageVersion("UiPathRemoteRuntime.msi");
            }
        }

        public virtual string UiPathOrchestratorName
        {
            get
            {
                return _installManager?.GetPackageDisplayTitle("UiPathOrchestrator.msi");
            }
        }

        public virtual string UiPathRemoteRuntimeName
        {
            get
            {
                return _installManager?.GetPackageDisplayTitle("UiPathRemoteRuntime.msi");
            }
        }

        public Version BundleVersion
        {
            get
            {
                // Uses the same semantic-version parsing as the footer, but returns the full
                // release Version that LinksProvider is built from.
                var bundleVersion = new SemanticVersion(BundleDisplayVersion);
                return bundleVersion.ReleaseVersion;
            }
        }

        public virtual LinksProvider LinksProvider
        {
            get
            {
                // A new provider is created on every read, so each documentation link getter
                // builds its own from the current bundle version.
                return new LinksProvider(new FTReleaseVersion(BundleVersion));
            }
        }
        public string StudioDocumentationLink 
        { 
            get
            {
                return LinksProvider.StudioDocumentationLink;
            }
        }

        public string StudioXDocumentationLink
        {
            get
            {
                return LinksProvider.StudioXDocumentationLink;
            }
        }
        public string RobotDocumentationLink 
        { 
            get 
            {
                return LinksProvider.RobotDocumentationLink;
            }
        }
        public string OrchestratorDocumentationLink 
        { 
            get 
            {
                return LinksProvider.OrchestratorDocumentationLink;
            } 
        }

        public string OrchestratorDocumentationTelemetryLink
        {
            get
            {
                return LinksProvider.OrchestratorDocTelemetryLink;
            }
        }
        public string OrchestratorDocumentationInsightsLink
        {
            get
            {
                return LinksProvider.OrchestratorDocInsightsLink;
            }
        }
        public string ActivitiesDocumentationLink
        {
            get
            {
                return LinksProvider.ActivitiesDocumentationLink;
            }
        }
        /// <summary>
        /// Both commands are created in the importing constructor only, so they stay null on
        /// instances made with the protected constructor.
        /// </summary>
        public DelegateCommand UninstallBootstrapperCommand { get; private set; }

        public DelegateCommand CloseCommand { get; private set; }

        [ImportingConstructor]
        public MainWindowViewModel(BootstrapperApplication bootstrapper, InstallManager installManager, IInteractionService interactionService)
        {
            // Fields are stored before any handler is attached, because handlers and the
            // CurrentCulture setter below read _installManager.
            _bootstrapper = bootstrapper;
            _installManager = installManager;
            _interactionService = interactionService;

            // Detect handlers run as a group: DetectBegin resets the uninstall flag,
            // related-bundle and related-msi detection feed InstallManager, and DetectComplete
            // publishes the states.
            bootstrapper.DetectBegin += Bootstrapper_DetectBegin;
            // Package detection and MSI feature planning go straight to InstallManager with no
            // wrapper here.
            bootstrapper.DetectPackageComplete += _installManager.DetectPackageComplete;
            bootstrapper.DetectRelatedBundle += Bootstrapper_DetectRelatedBundle;
            bootstrapper.DetectRelatedMsiPackage += Bootstrapper_DetectRelatedMsiPackage;
            bootstrapper.DetectComplete += Bootstrapper_DetectComplete;

            // Setting a non-empty status on PlanBegin makes IsBusy true until a later handler
            // clears it.
            bootstrapper.PlanBegin += (s,   e) => { InstallationStatus = Resources.Initializing; };
            bootstrapper.PlanRelatedBundle += Bootstrapper_PlanRelatedBundle;
            bootstrapper.PlanPackageBegin += Bootstrapper_PlanPackageBegin;
            bootstrapper.PlanMsiFeature += _installManager.OnPlanMsiFeature;
            bootstrapper.PlanComplete += Bootstrapper_PlanComplete;

            bootstrapper.ExecuteBegin += Bootstrapper_ExecuteBegin;
            bootstrapper.ExecutePackageBegin += Bootstrapper_ExecutePackageBegin;
            bootstrapper.ExecuteMsiMessage += (s, e) => { _installManager.LogEvent("ExecuteMsiMessage", $"Log = {e.Message}"); };
            bootstrapper.Progress += Bootstrapper_Progress;
            bootstrapper.ExecutePackageComplete += Bootstrapper_ExecutePackageComplete;
            bootstrapper.ExecuteComplete += (s, e) => { _installManager.LogEvent("ExecuteComplete", $"Status: {e.Status}"); };
            bootstrapper.Error += Bootstrapper_Error;

            bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;

            UninstallBootstrapperCommand = new DelegateCommand(UninstallBootstrapper);
            CloseCommand = new DelegateCommand(Close);
         
            // When localization dictionaries add or remove cultures, the current culture is
            // matched again by LCID so LocalizeDictionary can switch away from the en-US fallback.
            LocalizeDictionary.Instance.MergedAvailableCultures.CollectionChanged += (e, a) => { UpdateExtensionCulture(CurrentCulture); };
            // Setting the culture here also runs BuildProductsCollection, so the product lists
            // exist as soon as the view model is built, still with Absent states.
            CurrentCulture = GetMostRelatedCulture();
        }

        private void Bootstrapper_DetectRelatedMsiPackage(object sender, DetectRelatedMsiPackageEventArgs e)
        {
            try
            {
                // Any exception cancels this detection callback through e.Result, logs it and
                // shows the generic error dialog with a logs button.
                _installManager.DetectRelatedMsiPackage(sender, e);
            }
            catch(Exception ex)
            {
                _installManager.LogException(ex);
                e.Result = Result.Cancel;
                _interactionService.ShowMessageBox(() => Resources.Unexpected_Error, DialogBoxType.Error, DialogBoxButtons.OkLogs);
            }
        }

        /// <summary>
        /// Rebuilds all three product view models from scratch on each state or culture change. The
        /// Studio model also receives OrchestratorState and the robot release notes link.
        /// </summary>
        protected void BuildProductsCollection()
        {
            StudioViewModel = new StudioProductViewModel(UiPathStudioName, Resources.StudioDescription, Resources.StudioInstallHeader, StudioState, StudioVersion.ToString(), LinksProvider.StudioReleaseNotesLink, _bootstrapper, _installManager, _interactionService, this, CurrentCulture, OrchestratorState, LinksProvider.RobotReleaseNotesLink);
            OrchestratorViewModel = new OrchestratorProductViewModel(UiPathOrchestratorName, Resources.OrchestratorDescription, Resources.OrchestratorInstallHeader, OrchestratorState, OrchestratorVersion.ToString(), LinksProvider.OrchestratorReleaseNotesLink, _bootstrapper, _installManager, _interactionService, this, CurrentCulture);
            DriverViewModel = new DriverProductViewModel(UiPathRemoteRuntimeName, Resources.RemoteRuntimeDescription, Resources.RemoteRuntimeInstallHeader, DriverState, RemoteRuntimeVersion.ToString(), LinksProvider.DriverReleaseNotesLink, _bootstrapper, _installManager, _interactionService, this, CurrentCulture);

            AllItems = new ObservableCollection<ProductViewModel>
            {
                StudioViewModel,
                OrchestratorViewModel,
                DriverViewModel
            };

            // Notifications go out for the three models and both containers, because the four
            // filtered lists are only reached through AllProducts and AllTools.
            RaisePropertyChanged(nameof(StudioViewModel));
            RaisePropertyChanged(nameof(OrchestratorViewModel));
            RaisePropertyChanged(nameof(DriverViewModel));
            RaisePropertyChanged(nameof(AllProducts));
            RaisePropertyChanged(nameof(AllTools));
        }

        private void Bootstrapper_PlanPackageBegin(object sender, PlanPackageBeginEventArgs e)
        {
            try
            {
                _installManager.OnPlanPackageBegin(sender, e);
            }
            catch( InsufficientDiskSpaceException)
            {
                _installManager.LogEvent("Error", $"Insufficient disk space for package with id {e.PackageId}");
                _interactionService.ShowMessageBox(() => Resources.InsufficientDiskSpace, DialogBoxType.Error, DialogBoxButtons.Ok);
                e.Result = Result.Cancel;
                e.State = RequestState.ForceAbsent;
            }
            catch( Exception ex)
            {
                _installManager.LogEvent("Error", $"Unexpected error encountered package with id {e.PackageId}, error message: {ex.Message}" );
                e.Result = Result.Cancel;
                e.State = RequestState.ForceAbsent;
            }
        }

        private void Bootstrapper_PlanRelatedBundle(object sender, PlanRelatedBundleEventArgs e)
        {
            // An older bundle is planned for removal only when detection flagged it, for example a
            // LowerVersionInstalled bundle, and InstallManager does not require a manual
            // uninstall. In every other case the related bundle is left untouched.
            if (_installManager.ExistingBundleRequiresUninstall && !_installManager.BundleRequiresManualUninstall)
            {
                e.State = RequestState.Absent;
            }
            else
            {
                e.State = RequestState.None;
            }
        }

        /// <summary>
        /// Keeps only the interaction service. No bootstrapper events are subscribed, no commands
        /// are created and CurrentCulture is not set, so _installManager and _bootstrapper stay
        /// null.
        /// </summary>
        protected MainWindowViewModel(IInteractionService interactionService)
        {
            _interactionService = interactionService;
        }

        private void Bootstrapper_DetectBegin(object sender, DetectBeginEventArgs detectBeginEventArgs)
        {
            // Detection can run several times, after apply completes and after a failed plan, so
            // the flag is cleared before each pass and only this pass's related bundles can set
            // it.
            _installManager.ExistingBundleRequiresUninstall = false;

            _installManager.DetectBegin(sender, detectBeginEventArgs);
        }

        private void Bootstrapper_DetectRelatedBundle(object sender, DetectRelatedBundleEventArgs e)
        {
            try
            {
                _installManager.SetRelatedBundleData(e);
                // A downgrade reported by Burn shows the downgrade message and asks the
                // interaction service to close the UI.
                if (e.Operation == RelatedOperation.Downgrade)
                {
                    _interactionService.ShowMessageBox(() => Resources.DowngradeDetectedExit, DialogBoxType.Error, DialogBoxButtons.OkLogs);
                    _interactionService.CloseUIAndExit();
                }

                // The version comparison is skipped when uninstalling, so an uninstall never stops
                // on the bundle-version checks below.
                if (_installManager.IsUninstallRequest == false)
                {
                    var detectedBundleVersion = _installManager.GetSemanticDisplayVersionFromRegistry(e.ProductCode);
                    // A bundle with no display version in the registry is treated as
                    // BundleVersionInstalled and falls into the incompatible-version exit.
                    // Example: a missing registry entry gives null, then BundleVersionInstalled,
                    // then the IncompatibleVersionFound message.
                    var bundleState = detectedBundleVersion != null ? _installManager.GetBundleStateByDisplayVersionCompare(e.ProductCode, detectedBundleVersion) : InstalledPackageState.BundleVersionInstalled;
                    switch (bundleState)
                    {
                        case InstalledPackageState.HigherVersionInstalled:
                            _interactionService.ShowMessageBox(() => Resources.DowngradeDetectedExit, DialogBoxType.Error, DialogBoxButtons.OkLogs);
                            _interactionService.CloseUIAndExit();
                            break;
                        case InstalledPackageState.Absent:
                        case InstalledPackageState.BundleVersionInstalled:
                        case InstalledPackageState.LocalizedBundleVersionInstalled:
                        case InstalledPackageState.Lower18_2VersionInstalled:
                        case InstalledPackageState.Incompatible:
                            _interactionService.ShowMessageBox(() => string.Format(Resources.IncompatibleVersionFound, Resources.InstallerTitle), DialogBoxType.Error, DialogBoxButtons.OkLogs);
                            _interactionService.CloseUIAndExit();
                            break;
                        // Only a lower installed version lets installation go on, by marking the
                        // existing bundle for removal during planning. Values not listed in the
                        // switch do nothing.
                        case InstalledPackageState.LowerVersionInstalled:
                            _installManager.ExistingBundleRequiresUninstall = true;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _installManager.LogException(ex);
                _interactionService.ShowMessageBox(() => "A critical error has occurred. Please verify the log files located in your %TEMP% folder. The installer will now exit.", DialogBoxType.Error, DialogBoxButtons.OkLogs);
                _interactionService.CloseUIAndExit();
            }
        }

        private void Bootstrapper_DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // Recorded so PlanComplete can tell a bundle uninstall from other plans.
            UninstallingBundle = _installManager.IsUninstallRequest;
            if (UninstallingBundle)
            {
                _interactionService.ShowBusyIndicator(string.Empty);
            }

            // An uninstall that is part of an upgrade skips the confirmation. Answering No closes
            // the UI and returns before the states are published and before
            // InstallManager.DetectComplete runs.
            if (_installManager.IsUninstallRequest && !_installManager.IsUninstallForUpgradeRequest)
            {
                if (_interactionService.ShowYesNoMessageBox(() => Resources.PlatformUninstallConfirmation, DialogBoxType.Info, DialogBoxButtons.YesNo) == false)
                {
                    _interactionService.CloseUIAndExit(); return;
                }
            }

            RunOnUIThread(() =>
            {
                // During an uninstall the status text is left as it is, so IsBusy stays true while
                // the uninstall goes on.
                if (_installManager.IsUninstallRequest == false)
                {
                    InstallationStatus = String.Empty;
                }

                // Each assignment that changes a state triggers its own rebuild, so one detection
                // pass can rebuild the product list up to three times.
                StudioState = _installManager.StudioState;
                OrchestratorState = _installManager.OrchestratorState;
                DriverState = _installManager.DriverState;
            });

            _installManager.DetectComplete(sender, e);
        }

        private void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            // Only a bundle uninstall is applied from here. Other plans return without applying.
            if (UninstallingBundle == false)
            {
                return;
            }

            _installManager.LogEvent("PlanComplete", $"Status: {e.Status}");
            // A non-negative status is an HRESULT success. Success stores the uninstall variables
            // and then applies with the main window handle. A failed plan runs detection again
            // instead.
            if (e.Status >= 0)
            {
                _installManager.SetUninstallVariables();
                _installManager.Apply(_interactionService.GetMainWindowHandle());
            }
            else
            {
                _installManager.Detect();
            }
        }

        private void Bootstrapper_ExecuteBegin(object sender, ExecuteBeginEventArgs e)
        {
            _installManager.LogEvent("ExecuteBegin", $"Installing {e.PackageCount} packages");
        }

        private void Bootstrapper_Error(object sender, ErrorEventArgs e)
        {
            // The message includes the package id, the error code and the engine's message text.
            _installManager.LogEvent("Error", $"Package with id {e.PackageId} encountered the following error: ({e.ErrorCode}) {e.ErrorMessage}");

            // Error code of 1307 means insufficient space, we want to display a nice UI message for anybody who might hit it.
            if (e.ErrorCode == 1307)
            {
                _interactionService.ShowMessageBox(() => Resources.InsufficientDiskSpace, DialogBoxType.Error, DialogBoxButtons.OkLogs);
            }
        }

        private void Bootstrapper_ExecutePackageBegin(object sender, ExecutePackageBeginEventArgs e)
        {
            _installManager.LogEvent("ExecutePackageBegin", $"{e.PackageId} - should execute: {e.ShouldExecute}");

            if (e.ShouldExecute)
            {
                // When the package has no display name, the names of the products in the current
                // operation are used instead.
                var packageLabel = _installManager.GetPackageDisplayName(e.PackageId);
                if( string.IsNullOrEmpty(packageLabel))
                {
                    packageLabel = _installManager.CurrentOperation.GetDisplayNamesOfCurrentProducts();
                }

                RunOnUIThread(() => {
                    // The installing text is used only when the action is Install and the label is
                    // not blank. Every other case formats the uninstalling text.
                    InstallationStatus = (_installManager.CurrentOperation.Action == LaunchAction.Install) && !string.IsNullOrWhiteSpace(packageLabel) ? string.Format(Resources.InstallingPackage, packageLabel) : string.Format(Resources.UninstallingPackage, packageLabel);
                });
            }
        }

        private void Bootstrapper_Progress(object sender, ProgressEventArgs e)
        {
            _installManager.LogEvent("Progress", $"Install progress: {e.ProgressPercentage}");
            // The status is set through the interaction service's UI-thread runner, so the bound
            // property changes on the thread it uses for the UI.
            RunOnUIThread(() =>
               {
                   InstallationStatus = string.Format(Resources.InstallProgress, e.ProgressPercentage);
               });
        }

        private void Bootstrapper_ExecutePackageComplete(object sender, ExecutePackageCompleteEventArgs e)
        {
            _installManager.LogEvent("ExecutePackageComplete", $"{e.PackageId} complete.");

            // The name is looked up on the calling thread and captured by the lambda that sets the
            // status.
            var packageName = _installManager.GetPackageDisplayName(e.PackageId);

            RunOnUIThread(() =>
            {
                InstallationStatus = string.Format(Resources.PackageInstallComplete, packageName);
            });
        }

        private void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            RunOnUIThread(() =>
            {
                // Clearing the status ends the busy state before InstallManager handles the apply
                // result.
                InstallationStatus = string.Empty;
            });
           
            _installManager.ApplyComplete(sender, e);

            // After an uninstall the installer exits. Otherwise detection runs again, and its
            // DetectComplete refreshes the states and the product lists.
            if (_installManager.IsUninstallRequest)
            {
                _interactionService.CloseUIAndExit();
            }
            else
            {
                _installManager.Detect();
            }
        }

        private void UninstallBootstrapper()
        {
            // Showing Initializing sets IsBusy before InstallManager starts the bundle uninstall.
            RunOnUIThread(() => { InstallationStatus = Resources.Initializing; });
            _installManager.UninstallBootstrapper();
        }

        private void Close()
        {
            _interactionService.CloseUIAndExit();
        }

        protected CultureInfo GetMostRelatedCulture()
        {
            // Matches only the two-letter language of the thread's UI culture. Example: es-AR
            // gives es, and the first es entry, es-ES, is chosen. If no language matches, en-US is
            // used, and it is present in AvailableCultureNames.
            var culture = AvailableCultures.FirstOrDefault(c => c.TwoLetterISOLanguageName == Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
            if (culture == null)
            {
                culture = AvailableCultures.FirstOrDefault(c => c.Name == DefaultCultureName);
            }

            return culture;
        }

        protected void UpdateExtensionCulture(CultureInfo culture)
        {
            // LocalizeDictionary gets the merged culture with the same LCID, or a new en-US
            // culture when none is merged yet. The thread's UI and formatting cultures are set to
            // the requested culture either way.
            LocalizeDictionary.Instance.Culture = LocalizeDictionary.Instance.MergedAvailableCultures.FirstOrDefault(c => c.LCID == culture.LCID) ?? new CultureInfo(DefaultCultureName);
            Thread.CurrentThread.CurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;

            // These two links are raised here as well because this method also runs from the
            // merged-cultures handler, where the CurrentCulture setter does not run.
            RaisePropertyChanged(nameof(OrchestratorDocumentationTelemetryLink));
            RaisePropertyChanged(nameof(OrchestratorDocumentationInsightsLink));
        }

        private void RunOnUIThread(Action action)
        {
            _interactionService.RunOnUIThread(action);
        }
    }
}
