using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Newtonsoft.Json;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Input;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.Components;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Common;
using UiPath.Common.Versioning;

namespace WellaVan.UI.ViewModels
{
    /// <summary>
    /// Abstract product view model.
    /// </summary>
    public abstract class ProductViewModel : BindableBaseValidation
    {
        /// <summary>
        /// Key in the dictionary where the list of features is stored for the MSI.
        /// </summary>
        protected const string FeaturesAddLocalKey = "FeaturesAddLocal";

        /// <summary>
        /// Key in the dictionary where the list of features to be removed is stored.
        /// </summary>
        protected const string FeaturesRemoveKey = "FeaturesRemove";

        /// <summary>
        /// Key in the dictionary where the list of features to be installed is stored.
        /// </summary>
        protected const string AddLocalKey = "ADDLOCAL";

        /// <summary>
        /// Key in the dictionary where the list of features to be removed is stored.
        /// </summary>
        protected const string RemoveKey = "REMOVE";

        /// <summary>
        /// Product language MSI parameter name.
        /// </summary>
        protected const string ProductLanguageKey = "ProductLanguage";

        /// <summary>
        /// Full templated name of the msi parameters file.
        /// </summary>
        protected const string MsiParametersFileNameTemplate = "{0}_{1}_parameters.json";

        /// <summary>
        /// Name of the page from the wizzard where the list of products is displayed.
        /// </summary>
        protected const string ProductsPageName = "productsPage";

        /// <summary>
        /// LCID for Spanish International
        /// </summary>
        protected const int SpanishInternationalLcid = 3082;

        /// <summary>
        /// LCID for Spanish Traditional
        /// </summary>
        protected const int SpanishTraditionallLcid = 1034;

        private string _productName;
        private string _image;
        private string _description;
        private string _headerText;
        private string _pleaseWait;
        private ICommand _installConfigureCommand;
        private ICommand _upgradeConfigureCommand;
        private ICommand _changeConfigureCommand;
        private ICommand _installMsiCommand;
        private ICommand _uninstallMsiCommand;
        private ICommand _upgradeMsiCommand;
        private ICommand _changeMsiCommand;
        private ICommand _cancelMsiCommand;
        private ICommand _cancelConfigurationCommand;
        /// <summary>
        /// This flag is static, so it is shared by every product on the page. While one product is
        /// running, the engine reads as busy for all of them.
        /// </summary>
        private static bool _isEngineAvailable = true;
        private string _version;
        private CultureInfo _selectedCulture;
        private InstalledPackageState _installedPackageState;
        private string _releaseNotesLink;
        private string _installConfigurationPageName;
        private string _upgradeConfigurationPageName;
        private string _installationStatus;
        private int _installProgress;
        private int _cacheProgress;
        private int _executeProgress;
        private int _phaseCount;
        private bool _isExecuting;
        private bool _isConfiguringUpgrade;

        private readonly ResourceManager _resourceManager;
        private string _msiParametersFilePath;

        /// <summary>
        /// Mapping for languages supported by UiPath compared to windows lcid.
        /// </summary>
        private static readonly Dictionary<int, int> MsiLcidMapping = new Dictionary<int, int>
        {
            { SpanishInternationalLcid, SpanishTraditionallLcid }
        };

        /// <summary>
        /// Features installed on the machine.
        /// </summary>
        protected HashSet<string> InstalledFeatures;

        /// <summary>
        /// Language Code of the installed product.
        /// </summary>
        protected string InstalledLanguageCode;

        /// <summary>
        /// Features that should be installed.
        /// </summary>
        protected Dictionary<string, FeatureState> RequestedFeatures;

        /// <summary>
        /// Main Window View Model.
        /// </summary>
        protected MainWindowViewModel _mainWindowViewModel;

        /// <summary>
        /// Instatiate product with the specified properties.
        /// </summary>
        /// <param name="productName">Product name.</param>
        /// <param name="image">Product image.</param>
        /// <param name="description">Product description.</param>
        /// <param name="headerText">Product header text.</param>
        /// <param name="msiName">Name of the installed msi.</param>
        /// <param name="installState">The installed state of the package associated with the product.</param>
        /// <param name="version">Product version.</param>
        /// <param name="releaseNotesLink">Product release notes link.</param>
        /// <param name="bootstrapper">Bootstrapper associated with the product.</param>
        /// <param name="installManager">Manages installations and product configurations.</param>
        /// <param name="interactionService">Interaction service.</param>
        /// <param name="mainWindowViewModel">Main Window view model.</param>
        /// <param name="currentCulture">Current selected installer culture.</param>
        public ProductViewModel(string productName, string image, string description, string headerText, string msiName, InstalledPackageState installState, string version, string releaseNotesLink, BootstrapperApplication bootstrapper, InstallManager installManager, IInteractionService interactionService, MainWindowViewModel mainWindowViewModel, CultureInfo currentCulture)
            : base(interactionService)
        {
            _mainWindowViewModel = mainWindowViewModel;
            ProductName = productName;
            Image = image;
            InstalledPackageState = installState;
            Description = description;
            HeaderText = headerText;
            ReleaseNotesLink = releaseNotesLink;
            MsiName = msiName;
            Bootstrapper = bootstrapper;
            InstallManager = installManager;
            SelectedCulture = currentCulture;
            _resourceManager = new ResourceManager(typeof(Resources));

            // Every product starts in the Product category. Subclasses may set a different one.
            ProductCategory = ProductCategory.Product;
            InstallationStatus = string.Empty;
            IsValidating = false;
            IsExecuting = false;

            InstalledFeatures = new HashSet<string>();
            RequestedFeatures = new Dictionary<string, FeatureState>();


            InstallMsiCommand = new DelegateCommand(InstallMsi);
            UninstallMsiCommand = new DelegateCommand(UninstallMsi);
            UpgradeMsiCommand = new DelegateCommand(UpgradeMsi);
            ChangeMsiCommand = new DelegateCommand(ChangeMsi);
            InstallConfigureCommand = new DelegateCommand(GoToInstallConfiguration);
            UpgradeConfigureCommand = new DelegateCommand(() => GoToConfiguration(forUpgrade: true));
            ChangeConfigureCommand = new DelegateCommand(() => GoToConfiguration(forUpgrade: false));
            CancelMsiCommand = new DelegateCommand(CancelMsi);
            CancelConfigurationCommand = new DelegateCommand(CancelConfiguration);

            FTReleaseVersion releaseVersion = new FTReleaseVersion(new SemanticVersion(version).ReleaseVersion);
            // Only the three-figure release part of the version string is shown.
            Version = releaseVersion.ThreeFiguresVersion.ToString();
        }

        /// <summary>
        /// The upgrade code of this product.
        /// </summary>
        public string UpgradeCode
        {
            get
            {
                // This is null when no InstallManager is set.
                return InstallManager?.GetUpgradeCode(MsiName);
            }
        }

        /// <summary>
        /// The bootstrapper for this product.
        /// </summary>
        public BootstrapperApplication Bootstrapper { get; protected set; }

        /// <summary>
        /// The install manager for this product.
        /// </summary>
        public InstallManager InstallManager { get; protected set; }

        /// <summary>
        /// The category of this product.
        /// </summary>
        public ProductCategory ProductCategory { get; protected set; }

        /// <summary>
        /// Path of the parameters file for the MSI.
        /// </summary>
        protected string MsiParametersFilePath
        {
            get
            {
                return _msiParametersFilePath;
            }
            set
            {
                _msiParametersFilePath = value;
            }
        }

        /// <summary>
        /// Name of the MSI to be installed.
        /// </summary>
        public string MsiName { get; protected set; }

        /// <summary>
        /// User has requested cancelation.
        /// </summary>
        public bool CancelExecution { get; protected set; }

        /// <summary>
        /// Last launch action.
        /// </summary>
        public LaunchAction CurrentAction { get; protected set; }

        /// <summary>
        /// The full name of the product.
        /// </summary>
        public string ProductName
        {
            get
            {
                return _productName;
            }
            set
            {
                SetProperty(ref _productName, value);
            }
        }

        /// <summary>
        /// The image of the product.
        /// </summary>
        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                SetProperty(ref _image, value);
            }
        }

        /// <summary>
        /// The description of the product.
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                SetProperty(ref _description, value);
            }
        }

        public string HeaderText
        {
            get
            {
                return _headerText;
            }
            set
            {
                SetProperty(ref _headerText, value);
            }
        }

        /// <summary>
        /// The command for installing the product.
        /// </summary>
        public ICommand InstallMsiCommand
        {
            get
            {
                return _installMsiCommand;
            }
            set
            {
                SetProperty(ref _installMsiCommand, value);
            }
        }

        public ICommand InstallConfigureCommand
        {
            get
            {
                return _installConfigureCommand;
            }
            set
            {
                SetProperty(ref _installConfigureCommand, value);
            }
        }

        public ICommand UpgradeConfigureCommand
        {
            get
            {
                return _upgradeConfigureCommand;
            }
            set
            {
                SetProperty(ref _upgradeConfigureCommand, value);
            }
        }

        public ICommand ChangeConfigureCommand
        {
            get
            {
                return _changeConfigureCommand;
            }
            set
            {
                SetProperty(ref _changeConfigureCommand, value);
            }
        }

        /// <summary>
        /// The command for uninstalling the product.
        /// </summary>
        public ICommand UninstallMsiCommand
        {
            get
            {
                return _uninstallMsiCommand;
            }
            set
            {
                SetProperty(ref _uninstallMsiCommand, value);
            }
        }

        /// <summary>
        /// The command for upgrading the product.
        /// </summary>
        public ICommand UpgradeMsiCommand
        {
            get
            {
                return _upgradeMsiCommand;
            }
            set
            {
                SetProperty(ref _upgradeMsiCommand, value);
            }
        }

        /// <summary>
        /// The command for modifying the product.
        /// </summary>
        public ICommand ChangeMsiCommand
        {
            get
            {
                return _changeMsiCommand;
            }
            set
            {
                SetProperty(ref _changeMsiCommand, value);
            }
        }

        /// <summary>
        /// The command for canceling the current action of the engine.
        /// </summary>
        public ICommand CancelMsiCommand
        {
            get
            {
                return _cancelMsiCommand;
            }
            set
            {
                SetProperty(ref _cancelMsiCommand, value);
            }
        }

        /// <summary>
        /// The command for canceling the configuration of the product.
        /// </summary>
        public ICommand CancelConfigurationCommand
        {
            get
            {
                return _cancelConfigurationCommand;
            }
            set
            {
                SetProperty(ref _cancelConfigurationCommand, value);
            }
        }

        /// <summary>
        /// The release version of the product.
        /// </summary>
        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                SetProperty(ref _version, value);
            }
        }

        /// <summary>
        /// The culture of the OS corresponding to the selected language.
        /// </summary>
        public CultureInfo SelectedCulture
        {
            get
            {
                return _selectedCulture;
            }
            set
            {
                SetProperty(ref _selectedCulture, value);
            }
        }

        /// <summary>
        /// The link to the release notes of the product.
        /// </summary>
        public string ReleaseNotesLink
        {
            get
            {
                return _releaseNotesLink;
            }
            set
            {
                SetProperty(ref _releaseNotesLink, value);
            }
        }

        /// <summary>
        /// The name of the install configuration page.
        /// </summary>
        public string InstallConfigurationPageName
        {
            get
            {
                return _installConfigurationPageName;
            }
            set
            {
                SetProperty(ref _installConfigurationPageName, value);
            }
        }

        /// <summary>
        /// The name of the upgrade configuration page.
        /// </summary>
        public string UpgradeConfigurationPageName
        {
            get
            {
                return _upgradeConfigurationPageName;
            }
            set
            {
                SetProperty(ref _upgradeConfigurationPageName, value);
            }
        }

        /// <summary>
        /// Used to display the status of what is currently happening.
        /// </summary>
        public string InstallationStatus
        {
            get
            {
                return _installationStatus;
            }
            set
            {
                SetProperty(ref _installationStatus, value);
                // IsEngineAvailable is static and has no instance change notification, so it is
                // raised here as well to refresh the bindings on this instance.
                RaisePropertyChanged(nameof(IsEngineAvailable));
            }
        }

        /// <summary>
        /// Progress of the installation.
        /// </summary>
        public int InstallProgress
        {
            get
            {
                return _installProgress;
            }
            set
            {
                SetProperty(ref _installProgress, value);
            }
        }

        /// <summary>
        /// Static flag showing if the engine is available for action.
        /// </summary>
        public static bool IsEngineAvailable
        {
            get
            {
                return _isEngineAvailable;
            }
            set
            {
                _isEngineAvailable = value;
                // Static properties notify through StaticPropertyChanged, because SetProperty only
                // works for instance members.
                OnStaticPropertyChanged();
            }
        }

        /// <summary>
        /// Flag indicating if the installer engine is currently executing commands.
        /// </summary>
        public bool IsExecuting
        {
            get
            {
                return _isExecuting;
            }
            private set
            {
                SetProperty(ref _isExecuting, value);

                // Enable commands after the executing is done.
                RaisePropertyChanged(nameof(CanInstall));
                RaisePropertyChanged(nameof(CanUninstall));
                RaisePropertyChanged(nameof(CanChange));
                RaisePropertyChanged(nameof(CanUpgrade));
            }
        }

        /// <summary>
        /// Flag indicating if this product is in upgrade configuration mode, as opposed to change configuration mode.
        /// </summary>
        public virtual bool IsConfiguringUpgrade
        {
            get
            {
                return _isConfiguringUpgrade;
            }
            set
            {
                SetProperty(ref _isConfiguringUpgrade, value);
            }
        }

        /// <summary>
        /// The full name of the product.
        /// </summary>
        public string FullProductName
        {
            get
            {
                return GetStringForSelectedCulture("UiPath") + " " + ProductName;
            }
        }

        /// <summary>
        /// Text shown while the engine is executing an action on the product.
        /// </summary>
        public string PleaseWait
        {
            get
            {
                return _pleaseWait;
            }
            set
            {
                SetProperty(ref _pleaseWait, value);
            }
        }

        /// <summary>
        /// The subscribing method to the events.
        /// </summary>
        private void SubscribeToEvents()
        {
            if (Bootstrapper != null)
            {
                Bootstrapper.PlanBegin += Bootstrapper_PlanBegin;
                Bootstrapper.PlanMsiFeature += Bootstrapper_PlanMsiFeature;
                Bootstrapper.PlanComplete += Bootstrapper_PlanComplete;
                Bootstrapper.ExecuteMsiMessage += Bootstrapper_ExecuteMsiMessage;
                Bootstrapper.CacheAcquireProgress += Bootstrapper_CacheAcquireProgress;
                Bootstrapper.ExecuteProgress += Bootstrapper_ExecuteProgress;
                Bootstrapper.ApplyPhaseCount += Bootstrapper_ApplyPhaseCount;
                Bootstrapper.ApplyComplete += Bootstrapper_ApplyComplete;
            }
        }

        /// <summary>
        /// The unsubscribing method to the events.
        /// </summary>
        private void UnsubscribeFromEvents()
        {
            if (Bootstrapper != null)
            {
                Bootstrapper.PlanBegin -= Bootstrapper_PlanBegin;
                Bootstrapper.PlanMsiFeature -= Bootstrapper_PlanMsiFeature;
                Bootstrapper.PlanComplete -= Bootstrapper_PlanComplete;
                Bootstrapper.ExecuteMsiMessage -= Bootstrapper_ExecuteMsiMessage;
                Bootstrapper.CacheAcquireProgress -= Bootstrapper_CacheAcquireProgress;
                Bootstrapper.ExecuteProgress -= Bootstrapper_ExecuteProgress;
                Bootstrapper.ApplyComplete -= Bootstrapper_ApplyComplete;
            }
        }

        /// <summary>
        /// Get all features that are installed on the system for this instance of MSI.
        /// </summary>
        protected void GetInstalledFeatures()
        {
            InstalledFeatures.Clear();

            if (InstallManager == null)
            {
                return;
            }

            // This takes the first related product for the upgrade code whether or not it is
            // installed, and the IsInstalled check follows. GetInstalledLocation instead searches
            // for the first installed one.
            ProductInstallation installedProduct = ProductInstallation.GetRelatedProducts(InstallManager.GetUpgradeCode(MsiName)).FirstOrDefault();

            if (installedProduct == null || !installedProduct.IsInstalled)
            {
                return;
            }

            foreach (var featureInstalled in installedProduct.Features.Where(f => f.State == InstallState.Local))
            {
                InstalledFeatures.Add(featureInstalled.FeatureName);
            }

            // We retrieve information on the language a product has been installed with
            InstalledLanguageCode = installedProduct.AdvertisedLanguage;
        }

        /// <summary>
        /// Determine what are the features that are requested to be installed.
        /// </summary>
        protected abstract void DetermineRequestedFeatures();

        /// <summary>
        /// Populate configuration forms from already installed features.
        /// </summary>
        protected abstract void PopulateFromInstalledFeatures(bool forUpgrade);

        /// <summary>
        /// Populate configuration form with default values.
        /// </summary>
        protected abstract void PopulateDefaults();

        /// <summary>
        /// Validate the client's machine against installation prerequisites.
        /// </summary>
        /// <returns>True if validation succeeded, false otherwise.</returns>
        protected abstract bool ValidatePrerequisites();

        /// <summary>
        /// Validation before an msi action: the prerequisites first when asked, then the fields;
        /// an install checks every field, an upgrade or change (skipSelection) only those marked
        /// for upgrade. skipSkip is not read.
        /// </summary>
        protected bool IsValid(bool skipSkip, bool validatePrerequisites, bool skipSelection, bool showMessageBoxes = true)
        {
            return (!validatePrerequisites || ValidatePrerequisites())
                && IsValid(!skipSelection, showMessageBoxes, showMessageBoxes);
        }

        /// <summary>
        /// Get the intalled location of this product, if both installed and detected.
        /// </summary>
        /// <returns>The installed location, or null.</returns>
        protected string GetInstalledLocation()
        {
            if (InstallManager == null)
            {
                return null;
            }

            // This is null when no related product is installed, or when the install location is
            // not recorded.
            ProductInstallation currentInstall = ProductInstallation.GetRelatedProducts(InstallManager.GetUpgradeCode(MsiName)).FirstOrDefault(p => p.IsInstalled);
            return currentInstall?.InstallLocation;
        }

        /// <summary>
        /// Event handler for the event in which the engine starts to plan
        /// the contributed and related packages.
        /// </summary>
        private void Bootstrapper_PlanBegin(object sender, PlanBeginEventArgs e)
        {
            try
            {
                // Check if the user has requested the engine to stop its execution.
                if (CancelExecution)
                {
                    e.Result = Result.Cancel;
                }

                // Determine the features that need to be installed
                DetermineRequestedFeatures();

                InteractionService.RunOnUIThread(() => InstallationStatus = GetStringForSelectedCulture("Initializing"));
            }
            catch (Exception e2)
            {
                InstallManager.LogException(e2);
                ShowGenericError();
                // A failure while planning cancels the whole plan, so no partial feature set is
                // applied.
                e.Result = Result.Cancel;
            }
        }

        /// <summary>
        /// Event handler for the event in which the Windows(R) Installer engine plans to take action on a MSI feature.
        /// </summary>
        private void Bootstrapper_PlanMsiFeature(object sender, PlanMsiFeatureEventArgs e)
        {
            try
            {
                // Any feature the engine plans that is missing from RequestedFeatures is planned
                // as Absent. That means it is removed or left uninstalled, so a subclass must list
                // every feature it wants kept.
                e.State = RequestedFeatures.ContainsKey(e.FeatureId) ? RequestedFeatures[e.FeatureId] : FeatureState.Absent;
            }
            catch (Exception e2)
            {
                InstallManager.LogException(e2);
                ShowGenericError();
                // A failure in one feature cancels planning instead of letting that feature fall
                // back to an unplanned state.
                e.Result = Result.Cancel;
            }
        }

        /// <summary>
        /// Event handler for the event in which the engine is done creating its plans to put the
        /// chain and packages into the system.
        /// </summary>
        protected virtual void Bootstrapper_PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            LogEvent("PlanComplete", string.Format("Status: {0}", e.Status));

            bool isSuccessful = true;

            try
            {
                // A negative status is a failure code from the engine. Apply is not called, and
                // the finally block re-detects and resets.
                if (e.Status < 0)
                {
                    isSuccessful = false;
                    ShowGenericError();
                    return;
                }

                switch (CurrentAction)
                {
                    case LaunchAction.Uninstall:
                        // Uninstall sets its own Burn variables and writes no parameters file.
                        InstallManager.SetUninstallVariables();
                        InstallManager.Apply(InteractionService.GetMainWindowHandle());
                        break;
                    case LaunchAction.Install:
                    case LaunchAction.Modify:
                        // Install and Modify both need the parameters file on disk before Apply. A
                        // write failure stops the run instead of applying without the parameters.
                        if (!CreateMsiParametersFile())
                        {
                            // A failure to retrieve MSI parameters might have been caused by insufficient rights on the target folder.
                            // In such cases we halt the installation.
                            isSuccessful = false;
                            break;
                        }

                        // Apply the built configuration to the variables in Burn.
                        InstallManager.SetVariables(GetMsiPackageProperties());
                        InstallManager.Apply(InteractionService.GetMainWindowHandle());
                        break;
                }
            }
            catch (Exception ex)
            {
                InstallManager.LogException(ex);
                isSuccessful = false;
                ShowGenericError();
            }
            finally
            {
                // Only the failure paths reset here. On success, Reset is left to
                // Bootstrapper_ApplyComplete once Apply finishes, and Detect refreshes the
                // installed state so the product buttons reflect the machine again.
                if (!isSuccessful)
                {
                    InstallManager.Detect();
                    Reset(false);
                }
            }
        }
        /// <summary>
        /// Event handler for the event in which the Windows(R) Installer sends a
        /// progress message.
        /// </summary>
        private void Bootstrapper_ExecuteMsiMessage(object sender, ExecuteMsiMessageEventArgs e)
        {
            // Check if the user has requested the engine to stop its execution.
            if (CancelExecution)
            {
                e.Result = Result.Cancel;
            }

            // Change text only on internal action start to avoid showing random actions on screen
            if (e.MessageType == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.InstallMessage.ActionStart && e.Data.Count >= 2)
            {
                // A blank action text keeps the previous status, so the status line never flashes
                // empty during execution.
                InstallationStatus = string.IsNullOrWhiteSpace(e.Data[1]) ? InstallationStatus : e.Data[1];
            }
        }

        /// <summary>
        /// Event handler for the event in which that the engine is ready to install the a MSI package.
        /// </summary>
        private void Bootstrapper_ExecuteProgress(object sender, ExecuteProgressEventArgs e)
        {
            // Abort if the user requested the cancellation of the MSI
            e.Result = CancelExecution ? Result.Cancel : Result.Ok;

            // Execute progress counts only this product's MSI package. Cache progress is taken for
            // all packages.
            if (e.PackageId != MsiName)
            {
                return;
            }

            _executeProgress = e.OverallPercentage;

            UpdateProgress();
        }

        /// <summary>
        /// Event handler for the event alerting the progress of a package.
        /// </summary>
        private void Bootstrapper_CacheAcquireProgress(object sender, CacheAcquireProgressEventArgs e)
        {
            // Abort if the user requested the cancellation of the MSI
            e.Result = CancelExecution ? Result.Cancel : Result.Ok;

            _cacheProgress = e.OverallPercentage;
            UpdateProgress();
        }

        /// <summary>
        /// Event handler for the event informing how many phases it needs.
        /// </summary>
        private void Bootstrapper_ApplyPhaseCount(object sender, ApplyPhaseCountArgs e)
        {
            _phaseCount = e.PhaseCount;
        }

        /// <summary>
        /// Event handler for the event on applying the prescribed actions on the machine.
        /// </summary>
        protected virtual void Bootstrapper_ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // The action succeeded if the status is not an error code.
            bool isSuccessful = e.Status >= 0;

            if (!isSuccessful)
            {
                ShowGenericError();
            }

            Reset(isSuccessful);
        }

        /// <summary>
        /// Resets data and status overview.
        /// </summary>
        /// <param name="isSuccessful">Flag indicating if the executed action was successful.</param>
        protected virtual void Reset(bool isSuccessful)
        {
            try
            {
                _executeProgress = 0;
                _cacheProgress = 0;
                _phaseCount = 0;

                InstallProgress = 0;
                InstallationStatus = string.Empty;
                IsExecuting = false;
                IsEngineAvailable = true;
                CancelExecution = false;

                // The parameters file lives only for one run and is removed once the run ends,
                // whether it succeeded or failed.
                TryDeleteMsiParametersFile();
                UnsubscribeFromEvents();
            }
            catch (Exception e)
            {
                // Reset must not throw, because it runs from engine callbacks and from the finally
                // block in Bootstrapper_PlanComplete.
                InstallManager.LogException(e);
            }
        }

        /// <summary>
        /// Show generic error dialog.
        /// </summary>
        protected void ShowGenericError()
        {
            // We don't want to show errors if we canceled installation
            if (CancelExecution)
            {
                return;
            }

            InteractionService.ShowMessageBox(
                () => Resources.Unexpected_Error,
                DialogBoxType.Error,
                DialogBoxButtons.OkLogs);
        }

        /// <summary>
        /// Update the progress status using the bootstrapper events.
        /// </summary>
        private void UpdateProgress()
        {
            // Overall progress is the sum of the cache and execute percentages divided by the
            // number of apply phases. For example, with two phases, cache at 100 and execute at
            // 50, it shows (100 + 50) / 2 = 75. Until a phase count has arrived, only the execute
            // percentage is shown, which also avoids dividing by zero.
            InstallProgress = _phaseCount != 0
                ? (_executeProgress + _cacheProgress) / _phaseCount
                : _executeProgress;
        }

        /// <summary>
        /// Builds and writes to file the parameters of the MSI for Install or Upgrade.
        /// </summary>
        protected bool CreateMsiParametersFile()
        {
            ComposeParametersFilePath();

            // The JSON has the shape {"Parameters":[{"Key":...,"Value":...}]}, with one entry per
            // dictionary pair. An empty dictionary gives an empty array.
            string json = JsonConvert.SerializeObject(
                new
                {
                    Parameters = GetMsiParametersFileData().Select(p => new
                    {
                        Key = p.Key,
                        Value = p.Value
                    })
                });

            try
            {
                // WriteAllText creates the file or overwrites an existing file at the same path.
                File.WriteAllText(MsiParametersFilePath, json);
            }
            catch (Exception e)
            {
                InstallManager.LogException(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Attempt to remove the MSI parameters file. If it fails - silently discard.
        /// </summary>
        protected void TryDeleteMsiParametersFile()
        {
            // No path has been composed yet when no Install or Modify run has written a file, so
            // there is nothing to delete.
            if (string.IsNullOrWhiteSpace(MsiParametersFilePath))
            {
                return;
            }

            try
            {
                if (File.Exists(MsiParametersFilePath))
                {
                    File.Delete(MsiParametersFilePath);
                }
            }
            catch (Exception e)
            {
                InstallManager.LogException(e);
            }
        }

        /// <summary>
        /// Get a parameters dictionary for the MSI.
        /// Dictionary contains keys and values which are understood as parameters by the MSI and can be used to custom-configure the installation.
        /// </summary>
        protected abstract Dictionary<string, string> GetMsiParametersFileData();

        /// <summary>
        /// Get a parameters dictionary used when passing general parameters for the installation, through Burn.
        /// These are parameters understood by Burn and influence the broader installation by the bootstrapper.
        /// </summary>
        protected virtual Dictionary<string, string> GetMsiPackageProperties()
        {
            // SelectedCulture must be set, or reading LCID throws. The resulting value goes to
            // Burn as the ProductLanguage variable.
            return new Dictionary<string, string>
            {
                [ProductLanguageKey] = GetMsiLanguageCode(SelectedCulture.LCID)
            };
        }

        /// <summary>
        /// Maps an LCID to the windows LCID if necessary.
        /// </summary>
        /// <param name="lcid">Language LCID.</param>
        /// <returns>Windows lcid.</returns>
        private string GetMsiLanguageCode(int lcid)
        {
            // Only LCIDs listed in MsiLcidMapping are translated, so 3082 is passed to the MSI as
            // "1034". Any other LCID goes through unchanged, so 1033 becomes "1033".
            return (MsiLcidMapping.ContainsKey(lcid) ? MsiLcidMapping[lcid] : lcid).ToString();
        }

        /// <summary>
        /// Constructs a path and a name for the parameters file for the MSI in a temp folder.
        /// Target product and time of creation are encoded in the name.
        /// </summary>
        private void ComposeParametersFilePath()
        {
            // The name is built from the MSI name and a local timestamp down to the second, in the
            // form <MsiName>_<yyyyMMddHHmmss>_parameters.json. Two files composed for the same MSI
            // within the same second get the same path, and the second write replaces the first.
            string fileName = string.Format(MsiParametersFileNameTemplate, MsiName, DateTime.Now.ToString("yyyyMMddHHmmss"));
            MsiParametersFilePath = Path.Combine(Path.GetTempPath(), fileName);
        }

        /// <summary>
        /// Gets a string from the resources, in the desired language and culture format.
        /// </summary>
        protected string GetStringForSelectedCulture(string name)
        {
            return _resourceManager.GetString(name, SelectedCulture);
        }

        /// <summary>
        /// The state of the package associated with this product.
        /// </summary>
        public virtual InstalledPackageState InstalledPackageState
        {
            get
            {
                return _installedPackageState;
            }
            set
            {
                SetProperty(ref _installedPackageState, value);

                // Update the UI state
                RaisePropertyChanged(nameof(IsInstalled));
                RaisePropertyChanged(nameof(CanInstall));
                RaisePropertyChanged(nameof(CanUninstall));
                RaisePropertyChanged(nameof(CanChange));
                RaisePropertyChanged(nameof(CanUpgrade));
                RaisePropertyChanged(nameof(HigherVersionInstalled));
                RaisePropertyChanged(nameof(IncompatibleInstalled));
                RaisePropertyChanged(nameof(UpgradeDisabledReason));
            }
        }

        /// <summary>
        /// True if InstalledPackageState is not Absent.
        /// </summary>
        public virtual bool IsInstalled
        {
            get
            {
                // Every state other than Absent counts as installed, including the higher, lower and
                // incompatible versions.
                return InstalledPackageState != InstalledPackageState.Absent;
            }
        }

        /// <summary>
        /// True if the button for installation should be enabled for this product.
        /// </summary>
        public virtual bool CanInstall
        {
            get
            {
                return InstalledPackageState == InstalledPackageState.Absent && !IsExecuting;
            }
        }

        /// <summary>
        /// True if the button for uninstallation should be enabled for this product.
        /// </summary>
        public virtual bool CanUninstall
        {
            get
            {
                // A product counts as installed at the bundle's version whether or not it is
                // localized, so uninstall and change accept both states.
                return (InstalledPackageState == InstalledPackageState.BundleVersionInstalled || InstalledPackageState == InstalledPackageState.LocalizedBundleVersionInstalled) && !IsExecuting;
            }
        }

        /// <summary>
        /// True if the button for modifying should be enabled for this product.
        /// </summary>
        public virtual bool CanChange
        {
            get
            {
                return (InstalledPackageState == InstalledPackageState.BundleVersionInstalled || InstalledPackageState == InstalledPackageState.LocalizedBundleVersionInstalled) && !IsExecuting;
            }
        }

        /// <summary>
        /// True if the button for upgrading should be enabled for this product.
        /// </summary>
        public virtual bool CanUpgrade
        {
            get
            {
                // Both lower-version states can be upgraded. Any running action disables every
                // button.
                return (InstalledPackageState == InstalledPackageState.LowerVersionInstalled || InstalledPackageState == InstalledPackageState.Lower18_2VersionInstalled) && !IsExecuting;
            }
        }

        /// <summary>
        /// True if a higher version of this product is installed.
        /// </summary>
        public virtual bool HigherVersionInstalled
        {
            get
            {
                return InstalledPackageState == InstalledPackageState.HigherVersionInstalled;
            }
        }

        /// <summary>
        /// True if an incompatible counterpart of this product is installed.
        /// </summary>
        public virtual bool IncompatibleInstalled
        {
            get
            {
                return InstalledPackageState == InstalledPackageState.Incompatible;
            }
        }

        /// <summary>
        /// The reason why this product is not compatible with a counterpart of this product which might be installed.
        /// </summary>
        public virtual string IncompatiblePackageReason
        {
            get
            {
                return string.Format(GetStringForSelectedCulture("IncompatibleVersionFound"), ProductName);
            }
        }

        /// <summary>
        /// True if the selected product installation is incompatible with the one installed on the current machine.
        /// For example, when we have a studio 20 versions installed and the user wants to install a studio 18 version, which is an incompatible version.
        /// </summary>
        public virtual bool InstallDisabled
        {
            get;
        }

        /// <summary>
        /// The reason why the product's selected install version cannot be installed.
        /// </summary>
        public virtual string InstallDisabledReason
        {
            get;
        }

        /// <summary>
        /// True if the selected product's upgrade version is incompatible with the one installed on the current machine.
        /// To be implemented by each product.
        /// </summary>
        public abstract bool UpgradeDisabled
        {
            get;
        }

        /// <summary>
        /// The reason why the product's selected upgrade version cannot be installed. To be implemented by each product.
        /// </summary>
        public abstract string UpgradeDisabledReason
        {
            get;
        }

        /// <summary>
        /// An event that Notifies clients that a static property was changed, e.g. IsEngineAvailable was changed
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        /// <summary>
        /// Raises the StaticPropertyChanged event
        /// </summary>
        /// <param name="propertyName">the name of the static property that was changed.</param>
        private static void OnStaticPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The sender is null because the change belongs to the type, not to an instance.
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Method used to log events in Productviewmodel
        /// </summary>
        /// <param name="eventName"></param>
        /// <param name="eventDetails"></param>
        protected void LogEvent(string eventName, string eventDetails)
        {
            InstallManager?.LogEvent(eventName, eventDetails);
        }

        /// <summary>
        /// Validates if a feature is being installed.
        /// </summary>
        /// <param name="featureName">Name of the feature.</param>
        /// <returns>True if the feature is requested to be installed and is not already installed, otherwise false.</returns>
        protected bool IsInstallingFeature(string featureName)
        {
            // featureName must be a key in RequestedFeatures, or the indexer throws
            // KeyNotFoundException. Call this only after DetermineRequestedFeatures has filled the
            // dictionary.
            return RequestedFeatures[featureName] == FeatureState.Local && !InstalledFeatures.Contains(featureName);
        }

        /// <summary>
        /// The method controlling the install action for the installer.
        /// </summary>
        protected void InstallMsi()
        {
            LogEvent("ButtonPress", "Install button pressed for " + MsiName);

            RunInBackground(() =>
            {
                // When validation fails, the action returns before ExecuteMsi, and the user stays
                // on the current page.
                if (!IsValid(skipSkip: true, validatePrerequisites: true, skipSelection: false))
                {
                    return;
                }

                PleaseWait = GetStringForSelectedCulture("PleaseWaitInstall") + " " + FullProductName;
                ExecuteMsi(LaunchAction.Install);

                // This navigation runs as soon as ExecuteMsi returns. Progress and completion
                // after that point are reported through the subscribed engine events.
                GoToProductsPage();
            });
        }

        /// <summary>
        /// The method controling the uninstaller for the installer.
        /// </summary>
        protected void UninstallMsi()
        {
            LogEvent("ButtonPress", "Uninstall button pressed for " + MsiName);

            PleaseWait = GetStringForSelectedCulture("PleaseWaitUninstall") + " " + FullProductName;
            // Unlike the other actions, uninstall runs on the calling thread with no validation
            // step.
            ExecuteMsi(LaunchAction.Uninstall);
        }

        /// <summary>
        /// The method controling the upgrade action for the installer.
        /// </summary>
        protected void UpgradeMsi()
        {
            LogEvent("ButtonPress", "Upgrade button pressed for " + MsiName);

            RunInBackground(() =>
            {
                if (!IsValid(skipSkip: false, validatePrerequisites: true, skipSelection: true))
                {
                    return;
                }

                PleaseWait = Resources.PleaseWaitUpgrade + " " + FullProductName;
                ExecuteMsi(LaunchAction.Modify);

                GoToProductsPage();
            });
        }

        protected virtual void GoToInstallConfiguration()
        {
            LogEvent("ButtonPress", "Install configure button pressed for " + MsiName);
            // The install page always starts from defaults rather than from any installed
            // features.
            PopulateDefaults();
            _mainWindowViewModel.SelectedPageName = InstallConfigurationPageName;
        }

        protected virtual void GoToConfiguration(bool forUpgrade)
        {
            LogEvent("ButtonPress", (forUpgrade ? "Upgrade" : "Change") + " configure button pressed for " + MsiName);
            GetInstalledFeatures();
            PopulateFromInstalledFeatures(forUpgrade);
            // The upgrade and change flows share one configuration page, and this flag tells the
            // page which mode it is in.
            IsConfiguringUpgrade = forUpgrade;
            _mainWindowViewModel.SelectedPageName = UpgradeConfigurationPageName;
        }

        /// <summary>
        /// The method controling the modify action for the installer.
        /// </summary>
        protected void ChangeMsi()
        {
            LogEvent("ButtonPress", "Change button pressed for " + MsiName);

            RunInBackground(() =>
            {
                if (!IsValid(skipSkip: false, validatePrerequisites: true, skipSelection: true))
                {
                    return;
                }

                PleaseWait = Resources.PleaseWaitChange + " " + FullProductName;
                ExecuteMsi(LaunchAction.Modify);

                GoToProductsPage();
            });
        }

        /// <summary>
        /// Method used to start execute an action in a background thread.
        /// </summary>
        protected void RunInBackground(Action action)
        {
            // SelectedCulture is read once here, so a language change made after the worker starts
            // does not affect this run.
            CultureInfo currentCulture = SelectedCulture;
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (s, e) =>
            {
                // The culture is captured on the calling thread and applied to the worker. This
                // makes strings read through the static Resources class, such as
                // PleaseWaitUpgrade, resolve in the selected language rather than the worker's
                // default culture.
                Thread.CurrentThread.CurrentUICulture = currentCulture;
                Thread.CurrentThread.CurrentCulture = currentCulture;
                action.Invoke();
            };

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// The method that cancels the execution of the MSI.
        /// </summary>
        protected void CancelMsi()
        {
            LogEvent("ButtonPress", "Cancel button pressed for " + MsiName);

            // This only sets a flag. The engine is stopped at its next callback that checks
            // CancelExecution, and ShowGenericError stays silent while the flag is set.
            CancelExecution = true;
        }

        /// <summary>
        /// The method that executes the engine logic.
        /// </summary>
        /// <param name="launchAction">The  action to be done by the Windows(R) Installer engine.</param>
        protected void ExecuteMsi(LaunchAction launchAction)
        {
            // Without an InstallManager nothing is started, and IsExecuting and IsEngineAvailable
            // stay unchanged.
            if (InstallManager == null)
            {
                return;
            }

            // IsExecuting is set before subscribing and planning, so the Can* buttons are disabled
            // before any engine callback arrives.
            IsExecuting = true;
            IsEngineAvailable = false;
            CurrentAction = launchAction;

            // Handlers are attached per run and detached in Reset. This way only the product that
            // started the run reacts to the engine's events.
            SubscribeToEvents();

            InstallManager.PlanInstall(launchAction, MsiName);
        }

        /// <summary>
        /// Navigates user to the products page.
        /// </summary>
        protected void GoToProductsPage()
        {
            _mainWindowViewModel.SelectedPageName = ProductsPageName;
        }

        /// <summary>
        /// Prompts configuration cancel dialog before leaving the page
        /// </summary>
        private void CancelConfiguration()
        {
            // Prompt the user if they want to leave this page
            if (!InteractionService.ShowYesNoMessageBox(() => Resources.ConfirmPageLeaveHeader, () => Resources.ConfirmPageLeaveMessage, DialogBoxType.Info, DialogBoxButtons.OkCancel))
            {
                return;
            }

            GoToProductsPage();
        }

    }
}
