/*
 * Drives the installer wizard for a web application package: it collects settings through a set of
 * child settings view models and turns them into installer properties and a parameters file. Three
 * deployment scenarios are supported: standalone, primary node and secondary node. A button
 * handler checks prerequisites, sets DeployScenario, chooses ChildViewModels and selects a wizard
 * page. Before that selection it fills the pages from defaults, from an imported JSON parameters
 * file or from the installed features. AdvanceConfigurationStep copies derived values between
 * pages and validates each page before moving on. When the bootstrapper finishes planning,
 * Bootstrapper_PlanComplete writes the parameters file, sets bootstrapper variables and applies,
 * and Bootstrapper_ApplyComplete reports the outcome and resets.
 */
using ActiproSoftware.Windows.Controls.Wizard;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Newtonsoft.Json.Linq;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.Components;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using UiPath.Common;
using UiPath.Common.Helpers;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    /// <summary>
    /// The settings pages are created once in the constructor and reused on every run, so each
    /// entry point must refill them (PopulateDefaults, ImportParametersFile or
    /// PopulateFromInstalledFeatures) before showing a wizard page.
    /// </summary>
    public class OrchestratorProductViewModel : ProductViewModel
    {
        #region constants

        /// <summary>
        /// Passed to the base constructor as msiName and assigned to MsiName again in the
        /// constructor; log messages from the button handlers include it.
        /// </summary>
        private const string MsiFileName = "UiPathOrchestrator.msi";

        private const string ImageName = "OrchestratorIcon";

        /// <summary>
        /// Values assigned to _mainWindowViewModel.SelectedPageName to switch the wizard; each
        /// install entry point selects exactly one of these three.
        /// </summary>
        private const string InstallStandaloneWizardPageName = "orchestratorInstallStandalone";
        private const string InstallPrimaryWizardPageName = "orchestratorInstallPrimary";
        private const string InstallSecondaryWizardPageName = "orchestratorInstallSecondary";

        /// <summary>
        /// The first name is handed to the base class as UpgradeConfigurationPageName for
        /// standalone and primary upgrades; the secondary name is selected directly once an
        /// imported parameters file passes validation.
        /// </summary>
        private const string UpgradeConfigurationWizardPageName = "orchestratorUpgradeConfigurationPage";
        private const string UpgradeConfigurationSecondaryWizardPageName = "orchestratorUpgradeConfigurationSecondaryPage";
        
        /// <summary>
        /// Registry key and value read by TcpIpDomain to append the machine's DNS domain to the
        /// default website host.
        /// </summary>
        private const string TcpIpDomainRegistryPath = @"SYSTEM\CurrentControlSet\Services\Tcpip\Parameters";

        private const string TcpIpDomainRegistryValueName = "Domain";

        /// <summary>
        /// Feature names are used as keys of RequestedFeatures and looked up in InstalledFeatures;
        /// the Insights and TestAutomation names are also searched for inside the imported
        /// add-local list.
        /// </summary>
        private const string OrchestratorFeatureName = "OrchestratorFeature";

        private const string InsightsFeatureName = "InsightsFeature";

        private const string TestAutomationFeatureName = "TestAutomationFeature";

        private const string IdentityFeatureName = "IdentityFeature";

        // default values
        private const string DefaultInstallationFolder = @"UiPath\Orchestrator";

        /// <summary>
        /// Defaults written by PopulateDefaults for fresh installs; an imported parameters file
        /// replaces them for a secondary node.
        /// </summary>
        private const string DefaultWebsiteName = "UiPath Orchestrator";

        /// <summary>
        /// Kept as a string because IISSettings.WebsitePort and every installer property value are
        /// strings.
        /// </summary>
        private const string DefaultWebsitePort = "443";

        private const string DefaultApplicationPoolName = "UiPath Orchestrator";

        /// <summary>
        /// The dot host name resolves to the local SQL Server instance; the Test Automation
        /// database also defaults to this host rather than to a constant of its own.
        /// </summary>
        private const string DefaultSqlServerHostName = ".";

        private const string DefaultSqlServerDatabaseName = "UiPath";

        private const string DefaultInsightsSqlServerHostName = ".";

        private const string DefaultInsightsSqlServerDatabaseName = "UiPathInsights";

        private const string DefaultTestAutomationSqlServerDatabaseName = "UiPathTestAutomation";

        /// <summary>
        /// Used for both the application pool and the Identity settings page, so both start with a
        /// custom account.
        /// </summary>
        private const ApplicationPoolAuthentication DefaultApplicationPoolAuthentication = ApplicationPoolAuthentication.CustomAccount;

        private const SqlServerAuthentication DefaultSqlServerAuthentication = SqlServerAuthentication.WindowsIntegrated;

        private const string DefaultOrchestratorPublicUrl = "https://{0}";

        private const string WebConfigFileName = "web.config";

        /// <summary>
        /// Selects the connectionString attribute of the connection string entry named Default in
        /// web.config; ReadOldOrchestratorDatabaseConnectionString parses the result.
        /// </summary>
        private const string OrchestratorConnectionStringXPath = "/configuration/connectionStrings/add[@name='Default']/@connectionString";

        /// <summary>
        /// Key under the 32-bit registry view that holds the installed website name;
        /// ReadWebsiteName reads the WebsiteName value from it.
        /// </summary>
        private const string OrchestratorRegistryKeyPath = @"SOFTWARE\WOW6432Node\UiPath\UiPath Orchestrator";

        private const string WebsiteNameKeyValue = "WebsiteName";

        /// <summary>
        /// Bootstrapper variable names that carry the path of the parameters file to read and, for
        /// non-secondary installs, the path of the file to write for other nodes.
        /// </summary>
        private const string OrchestratorParametersFileKey = "ORCHESTRATOR_PARAMETERS_FILE";

        private const string OrchestratorOutputParametersFileKey = "OUTPUT_PARAMETERS_FILE";

        private const string UpgradeConfigurationFolderKey = "UPGRADE_CONFIGURATION_FOLDER";

        #region MSI property names

        /// <summary>
        /// The names below are used both when writing the parameters file in
        /// GetMsiParametersFileData and when reading one back in ImportParametersFile, so any
        /// rename must be made on both sides to keep the round trip working.
        /// </summary>
        private const string InstallationPathPropertyName = "ORCHESTRATORFOLDER";

        private const string WebsiteNamePropertyName = "WEBSITE_NAME";

        private const string HostNamePropertyName = "WEBSITE_HOST";

        private const string WebsitePortPropertyName = "WEBSITE_PORT";

        private const string VerifyPortAvailabilityPropertyName = "WEBSITE_PORT_DO_VALIDATE";

        private const string AddFirewallRulesForPortPropertyName = "WEBSITE_PORT_FIREWALL";

        private const string SSLCertificateSubjectPropertyName = "CERTIFICATE_SUBJECT";

        private const string ApplicationPoolNamePropertyName = "APPPOOL_NAME";

        /// <summary>
        /// Written as "APPPOOLIDENTITY" or "USER"; on import any value other than "APPPOOLIDENTITY"
        /// becomes a custom account.
        /// </summary>
        private const string ApplicationPoolAuthenticationPropertyName = "APPPOOL_IDENTITY_TYPE";

        private const string ApplicationPoolUsernamePropertyName = "APPPOOL_USER_NAME";

        private const string ApplicationPoolPasswordPropertyName = "APPPOOL_PASSWORD";

        private const string SqlServerHostNamePropertyName = "DB_SERVER_NAME";

        private const string SqlServerDatabaseNamePropertyName = "DB_DATABASE_NAME";

        /// <summary>
        /// Written as "SQL" or "WINDOWS"; on import any value other than "SQL" becomes Windows
        /// integrated authentication, including a missing value.
        /// </summary>
        private const string SqlServerAuthenticationPropertyName = "DB_AUTHENTICATION_MODE";

        private const string SqlServerUsernamePropertyName = "DB_USER_NAME";

        private const string SqlServerPasswordPropertyName = "DB_PASSWORD";

        private const string ElasticSearchUrlPropertyName = "ELASTIC_URL";

        private const string ElasticSearchRequiresAuthenticationPropertyName = "ELASTIC_REQUIRES_AUTH";

        private const string ElasticSearchUsernamePropertyName = "ELASTIC_USER_NAME";

        private const string ElasticSearchPasswordPropertyName = "ELASTIC_USER_PASSWORD";

        private const string HostPasswordPropertyName = "HOSTADMIN_PASSWORD";

        private const string ResetAdminPasswordPropertyName = "HOSTADMIN_PASSWORD_ONETIME";

        private const string DefaultTenantPasswordPropertyName = "DEFAULTTENANTADMIN_PASSWORD";

        private const string ResetDefaultTenantPasswordPropertyName = "DEFAULTTENANTADMIN_PASSWORD_ONETIME";

        /// <summary>
        /// Written as "true" or an empty string; the import compares it to "True" ignoring case, so
        /// only a true value turns Active Directory on.
        /// </summary>
        private const string EnableActiveDirectoryAuthenticationPropertyName = "WINDOWS_AUTHENTICATION";

        private const string ActiveDirectoryDomainPropertyName = "DOMAIN";

        private const string InsightsSqlServerHostNamePropertyName = "DB_INSIGHTS_SERVER_NAME";

        private const string InsightsSqlServerDatabaseNamePropertyName = "DB_INSIGHTS_DATABASE_NAME";

        private const string InsightsSqlServerAuthenticationPropertyName = "DB_INSIGHTS_AUTHENTICATION_MODE";

        private const string InsightsSqlServerUsernamePropertyName = "DB_INSIGHTS_USER_NAME";

        private const string InsightsSqlServerPasswordPropertyName = "DB_INSIGHTS_USER_PASSWORD";      

        private const string TestAutomationSqlServerDatabaseNamePropertyName = "TA_DATABASE_NAME";

        private const string TestAutomationSqlServerHostNamePropertyName = "TA_DB_SERVER_NAME";

        private const string TestAutomationSqlServerAuthenticationPropertyName = "TA_DB_AUTHENTICATION_MODE";

        private const string TestAutomationSqlServerUsernamePropertyName = "TA_DB_USER_NAME";

        private const string TestAutomationSqlServerPasswordPropertyName = "TA_DB_PASSWORD";

        private const string IdentitySigningCertificateSubjectPropertyName = "IS_CERTIFICATE_SUBJECT";

        private const string RedisHostPropertyName = "REDIS_HOST";

        private const string RedisPasswordPropertyName = "REDIS_PASSWORD";

        private const string RedisPortPropertyName = "REDIS_PORT";

        /// <summary>
        /// Written as "1" for every multi-node install; it is never read back on import.
        /// </summary>
        private const string QuartzClusteredPropertyName = "QUARTZ_CLUSTERED";

        private const string StorageTypePropertyName = "STORAGE_TYPE";

        private const string StorageLocationPropertyName = "STORAGE_LOCATION";

        /// <summary>
        /// The cluster keys below are internal, so other types in the assembly can refer to the
        /// same property names.
        /// </summary>
        internal const string AppEncryptionKeyPropertyName = "APP_ENCRYPTION_KEY";

        internal const string AppMachineValidationKeyPropertyName = "APP_MACHINE_VALIDATION_KEY";

        internal const string AppMachineDecryptionKeyPropertyName = "APP_MACHINE_DECRYPTION_KEY";

        internal const string AppNugetPackagesPropertyName = "APP_NUGET_PACKAGES_KEY";

        internal const string AppNugetActivitiesPropertyName = "APP_NUGET_ACTIVITIES_KEY";

        /// <summary>
        /// "1" marks a secondary node; GetMsiPackageProperties sets it to an empty string for other
        /// scenarios so an earlier value does not carry over.
        /// </summary>
        internal const string SecondaryNodePropertyName = "SECONDARY_NODE";

        //Identity

        private const string IdentityDatabaseNamePropertyName = "IS_DATABASE_NAME";

        /// <summary>
        /// Public URL passed to the Identity feature; it is derived from the IIS host name in
        /// AdvanceConfigurationStep.
        /// </summary>
        private const string IdentityOrchestratorPublicUrlPropertyName = "PUBLIC_URL";
        
        #endregion

        #endregion
        
        #region constructors

        /// <summary>
        /// Wires each command to a private handler and creates one settings view model per wizard
        /// page. mainWindowViewModel must not be null, because its LinksProvider is read here for
        /// the multi-node page.
        /// </summary>
        public OrchestratorProductViewModel(string itemName, string description, string headerText, InstalledPackageState installedPackageState, string version, string releaseNotesLink, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication bootstrapper, InstallManager installManager, IInteractionService interactionService, MainWindowViewModel mainWindowViewModel, CultureInfo currentCulture)
            : base(productName: itemName, image: ImageName, description: description, headerText: headerText, msiName: MsiFileName, installState: installedPackageState, version: version, releaseNotesLink: releaseNotesLink, bootstrapper: bootstrapper, installManager: installManager, interactionService: interactionService, mainWindowViewModel: mainWindowViewModel, currentCulture: currentCulture)
        {
            ProductCategory = ProductCategory.Product;
            MsiName = MsiFileName;
            // The wizard passes the page being left as the command parameter, which
            // AdvanceConfigurationStep validates.
            AdvanceConfigurationStepCommand = new DelegateCommand<WizardPage>(AdvanceConfigurationStep);
            UpgradeConfigurationPageName = UpgradeConfigurationWizardPageName;
            // The nullable scenario parameter lets the view omit it; both handlers treat null as
            // Standalone.
            UpgradeConfigureCommand = new DelegateCommand<OrchestratorDeployScenario?>(UpgradeOrchestrator);
            ChangeConfigureCommand = new DelegateCommand<OrchestratorDeployScenario?>(ChangeOrchestrator);
            // Install commands take no parameter because each one fixes its own scenario.
            InstallConfigurePrimaryCommand = new DelegateCommand(GoToInstallPrimaryConfiguration);
            InstallConfigureSecondaryCommand = new DelegateCommand(GoToInstallSecondaryConfiguration);
            IISSettings = new IIsSettingsViewModel(interactionService);
            ApplicationPoolSettings = new ApplicationPoolSettingsViewModel(interactionService);
            SqlServerSettings = new SqlServerSettingsViewModel(interactionService);
            IdentityServerSettings = new IdentityServerSettingsViewModel(interactionService);
            StorageSettings = new StorageSettingsViewModel(interactionService);
            ElasticSearchSettings = new ElasticSearchSettingsViewModel(interactionService);
            AuthenticationSettings = new AuthenticationSettingsViewModel(interactionService);
            AdditionalToolsSettings = new AdditionalToolsSettingsViewModel(interactionService);
            MultiNodeSettings = new MultiNodeSettingsViewModel(interactionService, mainWindowViewModel.LinksProvider);
        }

        #endregion

        #region methods

        /// <summary>
        /// Handles the upgrade button. ValidatePrerequisites shows its own error message, so a
        /// failed check just ends here without further output.
        /// </summary>
        private void UpgradeOrchestrator(OrchestratorDeployScenario? scenario)
        {
            if (!ValidatePrerequisites())
            {
                return;
            }

            // A missing command parameter means a standalone deployment.
            DeployScenario = scenario ?? OrchestratorDeployScenario.Standalone;

            LogEvent(
                "ButtonPress",
                $"Upgrade configure button pressed for {MsiName}. The deploy scenario is {DeployScenario}");
            UpgradeOrChange(true);
        }

        /// <summary>
        /// Same flow as UpgradeOrchestrator, but passes false so the installed version is
        /// reconfigured rather than upgraded.
        /// </summary>
        private void ChangeOrchestrator(OrchestratorDeployScenario? scenario)
        {
            if (!ValidatePrerequisites())
            {
                return;
            }

            DeployScenario = scenario ?? OrchestratorDeployScenario.Standalone;

            LogEvent(
                "ButtonPress",
                $"Change configure button pressed for {MsiName}. The deploy scenario is {DeployScenario}");
            UpgradeOrChange(false);
        }

        /// <summary>
        /// Shared upgrade and change flow. It reads installed features, asks for confirmation, then
        /// either hands standalone and primary nodes to the base configuration wizard or imports a
        /// primary node's parameters file for a secondary node.
        /// </summary>
        private void UpgradeOrChange(bool isUpgrade)
        {
            // Must run first: ShowUpgradeWarning reads IdentityInstalled, and the secondary branch
            // checks InstalledFeatures.
            PopulateFromInstalledFeatures(isUpgrade);

            // A false result means the user cancelled the warning dialog, so nothing changes and
            // no page is shown.
            if (!ShowUpgradeWarning(isUpgrade))
            {
                return;
            } 
                
            switch (DeployScenario)
            {
                case OrchestratorDeployScenario.Standalone:
                case OrchestratorDeployScenario.Primary:
                    // The website name is read after GoToConfiguration, because that call runs
                    // PopulateDefaults, which clears OrchestratorWebsiteName.
                    GoToConfiguration(isUpgrade);
                    if (isUpgrade)
                    {
                        IdentityServerSettings.OrchestratorWebsiteName = ReadWebsiteName();
                    }

                    break;
                case OrchestratorDeployScenario.Secondary:
                    // A cancelled or empty file selection stops the flow; DeployScenario keeps the
                    // value set by the caller.
                    ParametersFileImportLocation = InteractionService.ShowFileSelector();

                    if (string.IsNullOrWhiteSpace(ParametersFileImportLocation))
                    {
                        return;
                    }

                    if (isUpgrade)
                    {
                        IdentityServerSettings.OrchestratorWebsiteName = ReadWebsiteName();
                    }

                    // Set before the import; Bootstrapper_ApplyComplete later reads it to decide
                    // whether to run the Identity endpoint check.
                    IsConfiguringUpgrade = isUpgrade;
                    if (!TryImportParametersFile())
                    {
                        return;
                    }

                    // Validation runs off the UI thread; it may show a dialog and then select the
                    // secondary upgrade page.
                    RunInBackground(() =>
                    {
                        // Additional tools are always validated. Identity settings are validated
                        // only when that feature is not yet installed, and storage settings only
                        // when the legacy storage layout needs a change.
                        var validations = new List<BindableBaseValidation> { AdditionalToolsSettings };

                        if (isUpgrade)
                        {
                            if (!InstalledFeatures.Contains(IdentityFeatureName))
                            {
                                validations.Add(IdentityServerSettings);
                            }

                            if (StorageRequiresWizardConfigurationChange)
                            {
                                validations.Add(StorageSettings);
                            }
                        }

                        // Replacing ChildViewModels limits ValidateChildViewModels to exactly
                        // these pages for this run.
                        ChildViewModels = validations.ToArray();

                        string errorMessages;
                        if (ValidateImportedViewModel(true, out errorMessages))
                        {
                            _mainWindowViewModel.SelectedPageName = UpgradeConfigurationSecondaryWizardPageName;
                        }
                        else
                        {
                            // errorMessages is empty when only warnings existed and the user
                            // declined them, so no second dialog follows.
                            if (!string.IsNullOrWhiteSpace(errorMessages))
                            {
                                InteractionService.ShowMessageBox(errorMessages, DialogBoxType.Error);
                            } 
                        }
                    });

                    break;
            }
        }

        /// <summary>
        /// Runs when the bootstrapper has planned the action. Uninstall applies directly. Install
        /// and modify first set the installer variables: non-secondary nodes also write the
        /// parameters file, while secondary nodes point at the imported file. Any failure
        /// re-detects and resets the view; on success the reset is left to
        /// Bootstrapper_ApplyComplete.
        /// </summary>
        protected override void Bootstrapper_PlanComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.PlanCompleteEventArgs e)
        {
            LogEvent("PlanComplete", $"Status: {e.Status}");
            
            var success = true;
            
            try
            {
                // e.Status is an HRESULT, so a negative value means planning failed; the return
                // still runs the finally block, which resets.
                if (e.Status < 0)
                {
                    success = false;
                    ShowGenericError();
                    return;
                }

                switch (CurrentAction)
                {
                    case LaunchAction.Uninstall:
                        // Uninstall needs no parameters file, only the uninstall variables.
                        InstallManager.SetUninstallVariables();
                        InstallManager.Apply(InteractionService.GetMainWindowHandle());
                        break;
                    case LaunchAction.Modify:
                    case LaunchAction.Install:
                        // Modify shares this path with Install; GetMsiParametersFileData inside
                        // the base class decides which properties each action writes.
                        if (DeployScenario != OrchestratorDeployScenario.Secondary)
                        {
                            // A false result skips Apply; success is cleared so the finally block
                            // re-detects and resets the view.
                            if (!CreateMsiParametersFile())
                            {
                                success = false;
                                break;
                            }

                            InstallManager.SetVariables(GetMsiPackageProperties());
                            InstallManager.Apply(InteractionService.GetMainWindowHandle());
                        }
                        else
                        {
                            // The secondary node reuses the imported file as its parameters file
                            // instead of writing a new one.
                            InstallManager.SetVariables(GetSecondaryNodeMsiPackageProperties());
                            InstallManager.Apply(InteractionService.GetMainWindowHandle());
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                InstallManager.LogException(ex);
                success = false;
                ShowGenericError();
            }
            finally
            {
                if (!success)
                {
                    InstallManager.Detect();
                    Reset(false);
                }
            }
        }

        /// <summary>
        /// Runs after the bootstrapper applies the plan; a non-negative HRESULT status counts as
        /// success, and Reset receives that outcome in both branches.
        /// </summary>
        protected override void Bootstrapper_ApplyComplete(object sender, Microsoft.Tools.WindowsInstallerXml.Bootstrapper.ApplyCompleteEventArgs e)
        {
            var success = e.Status >= 0;

            if (success)
            {
                // A successful primary install or change shows where the parameters file for the
                // secondary nodes was written (OutputPatameterFilePath).
                if (IsPrimaryNodeInstall && CurrentAction != LaunchAction.Uninstall)
                {
                    NotifyExportMsiParametersFile();
                }
            
                // Besides fresh installs, the endpoint check also covers a modify that upgrades a
                // non-secondary node and installs the Identity feature.
                var configureIdentityUpgrade = CurrentAction == LaunchAction.Modify && 
                                               IsConfiguringUpgrade && 
                                               IsInstallingFeature(IdentityFeatureName) &&
                                               !IsSecondaryNodeInstall;
                
                if (CurrentAction == LaunchAction.Install || configureIdentityUpgrade) // perform identity server endpoint check and display warning if needed
                {
                    LogEvent("Identity Endpoint check", $"CurrentAction: {CurrentAction}; DeployScenario={DeployScenario}; IsConfiguringUpgrade={IsConfiguringUpgrade}");
                    var endpointValidator = new IdentityEndpointAccessValidator(InstallManager);
                    // Only the AspNetCoreModuleNotInstalled result raises a warning; any other
                    // result passes silently.
                    if (endpointValidator.IsIdentityEndpointConnectionAvailable(IdentityServerSettings.OrchestratorPublicUrl) == EndpointConnectionResult.AspNetCoreModuleNotInstalled)
                    {
                        InteractionService.ShowMessageBox(() => Resources.HostingBundleReinstallNeeded, DialogBoxType.Warning, DialogBoxButtons.Ok);
                    }
                }
            }
            else
            {
                ShowGenericError();
            }
            Reset(success);
        }

        /// <summary>
        /// Returns false only when the user cancels a warning dialog. A null InteractionService
        /// means no dialogs can be shown, so the flow continues.
        /// </summary>
        private bool ShowUpgradeWarning(bool isUpgrade)
        {
            if (InteractionService == null)
            {
                return true;
            } 
            
            // The short-circuit && means the installed configuration is read only when Identity is
            // missing and this is an upgrade.
            var showExternalProviderWarn = !IdentityInstalled && isUpgrade && new OrchestratorConfiguration(GetInstalledLocation()).IsAnyExternalProviderEnabled();
            
            switch (DeployScenario)
            {
                // Secondary nodes get no dialog here; their settings come from the primary node's
                // file.
                case OrchestratorDeployScenario.Secondary:
                    break;
                case OrchestratorDeployScenario.Standalone:
                    if (showExternalProviderWarn)
                    {                        
                        return InteractionService
                            .ShowYesNoMessageBox(
                                () => Resources.WarningExternalProviders,
                                DialogBoxType.Warning,
                                DialogBoxButtons.OkCancel);
                    }

                    break;
                // Primary nodes are always asked to confirm, even for a change; when the
                // external-provider warning applies, it comes first, followed by a blank line.
                case OrchestratorDeployScenario.Primary:
                    {
                        return InteractionService.ShowYesNoMessageBox(
                            () => (showExternalProviderWarn ? Resources.WarningExternalProviders + Environment.NewLine + Environment.NewLine : "") + Resources.PrimaryUpgradeWarning,
                            DialogBoxType.Warning,
                            DialogBoxButtons.OkCancel);
                    }
            }

            return true;
        }
        
        /// <summary>
        /// Resets every settings page to its fresh-install values. Entry points call it before
        /// showing a page, so nothing typed in an earlier run survives.
        /// </summary>
        protected override void PopulateDefaults()
        {
            // Program Files (x86) combined with the default folder, for example "C:\Program Files
            // (x86)\" followed by DefaultInstallationFolder.
            IISSettings.InstallationPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), DefaultInstallationFolder);
            // Both the host name and the SSL certificate identifier default to DefaultWebsiteHost,
            // so a certificate issued to the machine's full name matches without edits.
            IISSettings.HostName = DefaultWebsiteHost;
            IISSettings.WebsiteName = DefaultWebsiteName;
            IISSettings.WebsitePort = DefaultWebsitePort;
            IISSettings.VerifyPortAvailability = true;
            IISSettings.AllowVerifyPortAvailability = true;
            IISSettings.AddFirewallRulesForPort = true;
            IISSettings.SSLCertificateIdentifier = DefaultWebsiteHost;
            ApplicationPoolSettings.Name = DefaultApplicationPoolName;
            ApplicationPoolSettings.Authentication = DefaultApplicationPoolAuthentication;
            ApplicationPoolSettings.Username = string.Empty;
            ApplicationPoolSettings.Password = string.Empty;
            SqlServerSettings.HostName = DefaultSqlServerHostName;
            SqlServerSettings.DatabaseName = DefaultSqlServerDatabaseName;
            SqlServerSettings.Authentication = DefaultSqlServerAuthentication;
            SqlServerSettings.Username = string.Empty;
            SqlServerSettings.Password = string.Empty;
            SqlServerSettings.ValidateDatabaseState = true;
            // The Identity page starts with the same database name and account type as the main
            // application.
            IdentityServerSettings.Authentication = DefaultApplicationPoolAuthentication;
            IdentityServerSettings.DatabaseName = DefaultSqlServerDatabaseName;
            IdentityServerSettings.OrchestratorPublicUrl = string.Empty;
            IdentityServerSettings.Username = string.Empty;
            IdentityServerSettings.Password = string.Empty;
            IdentityServerSettings.ValidateDatabaseState = true;
            IdentityServerSettings.IsPageVisible = true;
            IdentityServerSettings.SigningCertificateIdentifier = string.Empty;
            IdentityServerSettings.OrchestratorWebsiteName = string.Empty;
            StorageSettings.StorageLocation = string.Empty;
            StorageSettings.StorageType = OrchestratorStorageType.FileSystem;
            StorageSettings.IsPageVisible = false;
            ElasticSearchSettings.Url = string.Empty;
            ElasticSearchSettings.RequiresAuthentication = false;
            ElasticSearchSettings.Username = string.Empty;
            ElasticSearchSettings.Password = string.Empty;
            AuthenticationSettings.HostPassword = string.Empty;
            AuthenticationSettings.HostPasswordMatch = string.Empty;
            AuthenticationSettings.ResetAdminPassword = false;
            AuthenticationSettings.DefaultTenantPassword = string.Empty;
            AuthenticationSettings.DefaultTenantPasswordMatch = string.Empty;
            AuthenticationSettings.ResetDefaultTenantPassword = false;
            AuthenticationSettings.EnableActiveDirectoryAuthentication = false;
            AuthenticationSettings.ActiveDirectoryDomain = string.Empty;
            MultiNodeSettings.RedisHostName = string.Empty;
            // RedisPort is a string property, so the number is converted here and is written back
            // unchanged into the parameters file.
            MultiNodeSettings.RedisPort = 6379.ToString();
            MultiNodeSettings.RedisPassword = string.Empty;
            MultiNodeSettings.StorageLocation = string.Empty;
            MultiNodeSettings.StorageType = OrchestratorStorageType.FileSystem;
            MultiNodeSettings.NugetActivitiesKey = string.Empty;
            MultiNodeSettings.NugetPackagesKey = string.Empty;
            MultiNodeSettings.EncryptionKey = string.Empty;
            MultiNodeSettings.MachineDecryptionKey = string.Empty;
            MultiNodeSettings.MachineValidationKey = string.Empty;
            InsightsSettings.Install = false;
            InsightsSettings.AllowConfigure = true;
            InsightsSettings.IsInstalled = false;
            InsightsSettings.SqlServerHostName = DefaultInsightsSqlServerHostName;
            InsightsSettings.SqlServerDatabaseName = DefaultInsightsSqlServerDatabaseName;
            InsightsSettings.SqlServerAuthentication = DefaultSqlServerAuthentication;
            InsightsSettings.SqlServerUsername = string.Empty;
            InsightsSettings.SqlServerPassword = string.Empty;
            // Database-state checks stay on except for secondary nodes; ImportParametersFile also
            // turns them off.
            InsightsSettings.ValidateDatabaseState = DeployScenario != OrchestratorDeployScenario.Secondary;
            TestAutomationSettings.Install = false;
            TestAutomationSettings.AllowConfigure = true;
            TestAutomationSettings.IsInstalled = false;
            TestAutomationSettings.SqlServerHostName = DefaultSqlServerHostName;
            TestAutomationSettings.SqlServerDatabaseName = DefaultTestAutomationSqlServerDatabaseName;
            TestAutomationSettings.SqlServerAuthentication = DefaultSqlServerAuthentication;
            TestAutomationSettings.SqlServerUsername = string.Empty;
            TestAutomationSettings.SqlServerPassword = string.Empty;
            TestAutomationSettings.ValidateDatabaseState = DeployScenario != OrchestratorDeployScenario.Secondary;
            // The parameters file export location defaults to the user's Documents folder.
            ParametersFileExportLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        /// <summary>
        /// The three flags below are derived from DeployScenario; all of them read false while it
        /// is still null.
        /// </summary>
        public bool IsSecondaryNodeInstall => DeployScenario == OrchestratorDeployScenario.Secondary;

        public bool IsPrimaryNodeInstall => DeployScenario == OrchestratorDeployScenario.Primary;

        public bool IsMultiNodeInstall => DeployScenario == OrchestratorDeployScenario.Primary || DeployScenario == OrchestratorDeployScenario.Secondary;

        /// <summary>
        /// Null until a button handler sets it.
        /// </summary>
        private OrchestratorDeployScenario? _deployScenario;

        public OrchestratorDeployScenario? DeployScenario
        {
            get { return _deployScenario; }
            set
            {
                // The derived flags are raised unconditionally after SetProperty, so bindings on
                // them refresh even when the value did not change.
                SetProperty(ref _deployScenario, value);

                RaisePropertyChanged(nameof(IsMultiNodeInstall));
                RaisePropertyChanged(nameof(IsPrimaryNodeInstall));
                RaisePropertyChanged(nameof(IsSecondaryNodeInstall));
            }
        }

        private string _parametersFileImportLocation;

        private string _parametersFileExportLocation;

        private ICommand _cancelConfigurationCommand;

        private ICommand _advanceConfigurationCommand;

        private ICommand _installConfigurePrimaryCommand;

        private ICommand _installConfigureSecondaryCommand;

        /// <summary>
        /// The two install commands are set once in the constructor; the setter raises a property
        /// change so a replaced command rebinds.
        /// </summary>
        public ICommand InstallConfigurePrimaryCommand
        {
            get { return _installConfigurePrimaryCommand; }
            set { SetProperty(ref _installConfigurePrimaryCommand, value); }

        }
        public ICommand InstallConfigureSecondaryCommand
        {
            get { return _installConfigureSecondaryCommand; }
            set { SetProperty(ref _installConfigureSecondaryCommand, value); }
        }

        public IIsSettingsViewModel _iisSettings;

        /// <summary>
        /// Each settings page is created in the constructor; replacing one through its setter
        /// raises a change so the bound wizard page follows.
        /// </summary>
        public IIsSettingsViewModel IISSettings
        {
            get { return _iisSettings; }
            set { SetProperty(ref _iisSettings, value); }
        }

        public ApplicationPoolSettingsViewModel _applicationPoolSettings;

        public ApplicationPoolSettingsViewModel ApplicationPoolSettings
        {
            get { return _applicationPoolSettings; }
            set { SetProperty(ref _applicationPoolSettings, value); }
        }

        public SqlServerSettingsViewModel _sqlServerSettings;

        public SqlServerSettingsViewModel SqlServerSettings
        {
            get { return _sqlServerSettings; }
            set { SetProperty(ref _sqlServerSettings, value); }
        }

        public IdentityServerSettingsViewModel _identityServerSettings;

        public IdentityServerSettingsViewModel IdentityServerSettings
        {
            get { return _identityServerSettings; }
            set { SetProperty(ref _identityServerSettings, value); }
        }

        public StorageSettingsViewModel _storageSettings;

        public StorageSettingsViewModel StorageSettings
        {
            get { return _storageSettings; }
            set { SetProperty(ref _storageSettings, value); }
        }

        public ElasticSearchSettingsViewModel _elasticSearchSettings;

        public ElasticSearchSettingsViewModel ElasticSearchSettings
        {
            get { return _elasticSearchSettings; }
            set { SetProperty(ref _elasticSearchSettings, value); }
        }

        public AuthenticationSettingsViewModel _authenticationSettings;

        public AuthenticationSettingsViewModel AuthenticationSettings
        {
            get { return _authenticationSettings; }
            set { SetProperty(ref _authenticationSettings, value); }
        }

        public AdditionalToolsSettingsViewModel _additionalToolSettings;

        public AdditionalToolsSettingsViewModel AdditionalToolsSettings
        {
            get { return _additionalToolSettings; }
            set { SetProperty(ref _additionalToolSettings, value); }
        }

        public MultiNodeSettingsViewModel _multiNodeSettings;

        public MultiNodeSettingsViewModel MultiNodeSettings
        {
            get { return _multiNodeSettings; }
            set { SetProperty(ref _multiNodeSettings, value); }
        }

        /// <summary>
        /// Insights and Test Automation settings live inside AdditionalToolsSettings, so these two
        /// properties and that page share the same objects.
        /// </summary>
        public InsightsSettingsViewModel InsightsSettings => AdditionalToolsSettings.InsightsSettings;

        public TestAutomationSettingsViewModel TestAutomationSettings => AdditionalToolsSettings.TestAutomationSettings;


        /// <summary>
        /// The pages checked by ValidateChildViewModels; each entry point assigns its own list.
        /// While it is null, validation adds no errors.
        /// </summary>
        public IEnumerable<BindableBaseValidation> ChildViewModels;

        /// <summary>
        /// Keeps the parameters file's name but moves it to the export folder; for example
        /// "D:\Export" and "C:\Temp\params.json" give "D:\Export\params.json".
        /// </summary>
        public string OutputPatameterFilePath => Path.Combine(ParametersFileExportLocation, Path.GetFileName(MsiParametersFilePath));

        /// <summary>
        /// False when InstalledFeatures is null or lacks the Identity feature.
        /// </summary>
        public bool IdentityInstalled => InstalledFeatures?.Contains(IdentityFeatureName) ?? false;

        /// <summary>
        /// Runs on each Next click. It first copies values derived from the page being left into
        /// later pages, then validates that page and moves on only if it is valid; the work runs in
        /// the background and navigation is sent back to the UI thread.
        /// </summary>
        private void AdvanceConfigurationStep(WizardPage currentPage)
        {
            if (currentPage != null)
            {
                if (currentPage.DataContext is BindableBaseValidation toValidate)
                {
                    RunInBackground(() =>
                    {
                        if (toValidate == AdditionalToolsSettings)
                        {
                            // The list is rebuilt each time so entries from an earlier visit do
                            // not remain; Insights may not reuse the main database, the Identity
                            // database (when its page is shown) or the Test Automation database.
                            InsightsSettings.DisallowedDatabases.Clear();
                            InsightsSettings.DisallowedDatabases.Add(Tuple.Create(SqlServerSettings.HostName, SqlServerSettings.DatabaseName));
                            if (IdentityServerSettings.IsPageVisible)
                            {
                                // The Identity database is paired with the main SQL host because
                                // that is where the Identity database is placed.
                                InsightsSettings.DisallowedDatabases.Add(Tuple.Create(SqlServerSettings.HostName, IdentityServerSettings.DatabaseName));
                            }
                            if (TestAutomationSettings.Install)
                            {
                                InsightsSettings.DisallowedDatabases.Add(Tuple.Create(TestAutomationSettings.SqlServerHostName, TestAutomationSettings.SqlServerDatabaseName));
                            }
                        }

                        if (toValidate == SqlServerSettings)
                        {
                            // Leaving the SQL page copies the main database name into the Identity
                            // settings and the SQL host and credentials into Test Automation, so
                            // those pages start with matching values.
                            IdentityServerSettings.OrchestratorDatabaseName = SqlServerSettings.DatabaseName;
                            IdentityServerSettings.DatabaseName = SqlServerSettings.DatabaseName;
                            TestAutomationSettings.SqlServerHostName = SqlServerSettings.HostName;
                            TestAutomationSettings.SqlServerAuthentication = SqlServerSettings.Authentication;
                            TestAutomationSettings.SqlServerUsername = SqlServerSettings.Username;
                            TestAutomationSettings.SqlServerPassword = SqlServerSettings.Password;
                        }

                        if (toValidate == IdentityServerSettings)
                        {
                            // Filled only when empty, so a connection string already read from
                            // web.config by ReadOldOrchestratorDatabaseConnectionString is kept.
                            if (string.IsNullOrWhiteSpace(IdentityServerSettings.OrchestratorDatabaseConnectionString))
                            {
                                IdentityServerSettings.OrchestratorDatabaseConnectionString = SqlServerSettings.DatabaseConnectionString;
                            }
                            // When the Identity account fields are hidden, Identity runs under the
                            // same account settings as the application pool.
                            if (!IdentityServerSettings.AreSettingsVisibleAtUpgrade)
                            {
                                IdentityServerSettings.Authentication = ApplicationPoolSettings.Authentication;
                                IdentityServerSettings.Username = ApplicationPoolSettings.Username;
                                IdentityServerSettings.Password = ApplicationPoolSettings.Password;
                            }
                        }

                        if (toValidate == IISSettings)
                        {
                            // Leaving the IIS page rebuilds the public URL from the host, clears
                            // the website name and copies the SSL certificate identifier into the
                            // Identity settings.
                            IdentityServerSettings.OrchestratorPublicUrl = string.Format(DefaultOrchestratorPublicUrl, IISSettings.HostName);
                            IdentityServerSettings.OrchestratorWebsiteName = string.Empty;
                            IdentityServerSettings.OrchestratorCertificateIdentifier = IISSettings.SSLCertificateIdentifier;
                        }

                        // An invalid page keeps the wizard where it is; the page's own validation
                        // state reports the errors.
                        if (toValidate.IsValid(true, true, true))
                        {
                            // NextPage is executed with currentPage as its target on the UI
                            // thread, because the validation above ran in the background.
                            InteractionService.RunOnUIThread(() => WizardCommands.NextPage.Execute(null, currentPage));
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Required only for a primary node install; DirectoryPath allows an empty string, so other
        /// scenarios pass with no export folder.
        /// </summary>
        [Display(Name = "InstallationPath", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(IsPrimaryNodeInstall), expectedConditionValue: true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [UiPath.Bootstrapper.UI.Validations.DirectoryPath(ErrorMessageResourceName = "InvalidPathError", ErrorMessageResourceType = typeof(Resources), AllowEmptyStrings = true)]
        public string ParametersFileExportLocation
        {
            get { return _parametersFileExportLocation; }
            set { SetProperty(ref _parametersFileExportLocation, value); }
        }

        public string ParametersFileImportLocation
        {
            get { return _parametersFileImportLocation; }
            set { SetProperty(ref _parametersFileImportLocation, value); }
        }

        public ICommand AdvanceConfigurationStepCommand
        {
            get { return _advanceConfigurationCommand; }
            set { SetProperty(ref _advanceConfigurationCommand, value); }
        }

        /// <summary>
        /// Upgrade stays disabled for the Lower18_2VersionInstalled state, even when the base class
        /// allows it.
        /// </summary>
        public bool CanUpgradeOrchestratorEnabled => CanUpgrade && InstalledPackageState != InstalledPackageState.Lower18_2VersionInstalled;

        public override bool UpgradeDisabled => InstalledPackageState == InstalledPackageState.Lower18_2VersionInstalled;

        public override string UpgradeDisabledReason => GetStringForSelectedCulture(nameof(Resources.Orchestrator182UpgradeNotSupported));

        /// <summary>
        /// The setter raises changes for UpgradeDisabled and CanUpgradeOrchestratorEnabled because
        /// both are derived from this state.
        /// </summary>
        public override InstalledPackageState InstalledPackageState
        {
            get { return base.InstalledPackageState; }
            set
            {
                base.InstalledPackageState = value;
                RaisePropertyChanged(nameof(UpgradeDisabled));
                RaisePropertyChanged(nameof(CanUpgradeOrchestratorEnabled));
            }
        }

        /// <summary>
        /// True when the installed features lack Identity, which means the Identity page needs
        /// input.
        /// </summary>
        public bool IdentityRequiresWizardConfigurationChange => !InstalledFeatures.Contains(IdentityFeatureName);

        /// <summary>
        /// True only when all five conditions hold: the installed version is not ASP.NET Core, it
        /// uses legacy NuGet storage with a non-default packages path, and it uses file-system
        /// storage at the default location. No install path gives false.
        /// </summary>
        public bool StorageRequiresWizardConfigurationChange
        {
            get
            {
                var path = GetInstalledLocation();
                if (string.IsNullOrWhiteSpace(path))
                {
                    return false;
                }

                var orchestratorConfiguration = new OrchestratorConfiguration(path);

                return !orchestratorConfiguration.InstalledVersionIsAspNetCore &&
                       orchestratorConfiguration.UseLegacyNugetStorage &&
                       !orchestratorConfiguration.IsDefaultNugetPackagesPath &&
                       orchestratorConfiguration.UseFileSystemStorage &&
                       orchestratorConfiguration.IsFileSystemStorageLocationDefault;
            }
        }

        public bool InstalledVersionIsAspNetCore
        {
            get
            {
                // Without an InstallManager there is nothing to inspect, so the newer layout is
                // assumed.
                if (InstallManager == null)
                {
                    return true;
                }

                var path = GetInstalledLocation();

                return new OrchestratorConfiguration(path).InstalledVersionIsAspNetCore;
            }
        }

        /// <summary>
        /// Standalone install: its validation list leaves out MultiNodeSettings and
        /// StorageSettings, and defaults are applied before the wizard page is selected.
        /// </summary>
        protected override void GoToInstallConfiguration()
        {
            if (!ValidatePrerequisites())
            {
                return;
            }

            LogEvent("ButtonPress", $"Install standalone configure button pressed for {MsiName}");
            DeployScenario = OrchestratorDeployScenario.Standalone;
            ChildViewModels = new BindableBaseValidation[] { IISSettings, ApplicationPoolSettings, SqlServerSettings, IdentityServerSettings, ElasticSearchSettings, AuthenticationSettings, AdditionalToolsSettings };
            PopulateDefaults();
            _mainWindowViewModel.SelectedPageName = InstallStandaloneWizardPageName;
        }

        /// <summary>
        /// Primary install: same pages as standalone plus MultiNodeSettings, and new keys are
        /// generated after PopulateDefaults because that call clears them to empty strings.
        /// </summary>
        protected void GoToInstallPrimaryConfiguration()
        {
            if (!ValidatePrerequisites())
            {
                return;
            }

            LogEvent("ButtonPress", $"Install primary node configure button pressed for {MsiName}");

            DeployScenario = OrchestratorDeployScenario.Primary;
            ChildViewModels = new BindableBaseValidation[] { IISSettings, ApplicationPoolSettings, SqlServerSettings, IdentityServerSettings, ElasticSearchSettings, AuthenticationSettings, MultiNodeSettings, AdditionalToolsSettings };
            PopulateDefaults();
            MultiNodeSettings.GenerateNewKeys();
            _mainWindowViewModel.SelectedPageName = InstallPrimaryWizardPageName;
        }

        /// <summary>
        /// Secondary install: DeployScenario is set only after a file is chosen, so cancelling the
        /// dialog leaves the earlier scenario in place; the import replaces the defaults entirely.
        /// </summary>
        protected void GoToInstallSecondaryConfiguration()
        {
            if (!ValidatePrerequisites())
            {
                return;
            }

            LogEvent("ButtonPress", $"Install secondary node configure button pressed for {MsiName}");

            ChildViewModels = new BindableBaseValidation[] { IISSettings, ApplicationPoolSettings, SqlServerSettings, IdentityServerSettings, ElasticSearchSettings, AuthenticationSettings, MultiNodeSettings, AdditionalToolsSettings };
            ParametersFileImportLocation = InteractionService.ShowFileSelector();

            if (string.IsNullOrWhiteSpace(ParametersFileImportLocation))
            {
                return;
            }

            DeployScenario = OrchestratorDeployScenario.Secondary;
            if (!TryImportParametersFile())
            {
                return;
            }

            // Validation and any warning dialog run in the background; the secondary page is
            // selected only when the imported values pass.
            RunInBackground(() =>
            {
                string errorMessages;
                if (ValidateImportedViewModel(true, out errorMessages))
                {
                    _mainWindowViewModel.SelectedPageName = InstallSecondaryWizardPageName;
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(errorMessages))
                    {
                        InteractionService.ShowMessageBox(errorMessages, DialogBoxType.Error);
                    }
                }
            });
        }

        /// <summary>
        /// Entry for standalone and primary upgrade or change: defaults are applied, only the
        /// Identity, storage and additional tools pages are validated, then the base class
        /// navigates.
        /// </summary>
        protected override void GoToConfiguration(bool forUpgrade)
        {
            PopulateDefaults();
            ChildViewModels = new BindableBaseValidation[] { IdentityServerSettings, StorageSettings, AdditionalToolsSettings };
            base.GoToConfiguration(forUpgrade);
        }
        
        /// <summary>
        /// Returns false with the joined error text when any child page has errors. With only
        /// warnings, the user decides through a Yes/No dialog and errorMessage stays empty, so
        /// callers show nothing more after a No.
        /// </summary>
        private bool ValidateImportedViewModel(bool forInstall, out string errorMessage)
        {
            // Both lists are cleared so results from an earlier validation do not mix in.
            ValidationErrors.Clear();
            ValidationWarnings.Clear();

            // An imported file without a host name falls back to DefaultWebsiteHost, for example
            // "WEB01.corp.local".
            if (string.IsNullOrWhiteSpace(IISSettings.HostName))
            {
                IISSettings.HostName = DefaultWebsiteHost;
            }
            
            ValidateChildViewModels(forInstall);
            
            if (ValidationErrors.Count != 0)
            {
                errorMessage = ValidationErrorsDisplayMessage;

                return false;
            }

            if (ValidationWarnings.Count != 0)
            {
                errorMessage = string.Empty;
                return InteractionService.ShowYesNoMessageBox(() => ValidationWarningsDisplayMessage,
                   DialogBoxType.Warning, DialogBoxButtons.YesNo);
            }

            errorMessage = string.Empty;
            return true;
        }

        /// <summary>
        /// Install validation checks every child page for install; upgrade validation passes false
        /// for the same pages.
        /// </summary>
        protected override void PerformCustomValidation()
        {
            ValidateChildViewModels(true);
        }

        protected override void PerformCustomUpgradeValidation()
        {
            ValidateChildViewModels(false);
        }

        /// <summary>
        /// Each invalid page adds one combined error message. Warnings are collected from every
        /// page, including valid ones, so a page can pass and still cause the warning dialog.
        /// </summary>
        private void ValidateChildViewModels(bool forInstall)
        {
            if (ChildViewModels == null)
            {
                return; // skip validation if the child view models are not set
            } 
            
            foreach (var viewModel in ChildViewModels)
            {
                if (!viewModel.IsValid(forInstall, false, false))
                {
                    ValidationErrors.Add(viewModel.ValidationErrorsDisplayMessage);
                }

                ValidationWarnings.AddRange(viewModel.ValidationWarnings);
            }
        }

        /// <summary>
        /// The checks run in order and the || chain stops at the first failure; that check's
        /// errorMessage is the one shown.
        /// </summary>
        protected override bool ValidatePrerequisites()
        {
            string errorMessage;

            if (!Prerequisites.IsMinimumIisVersionInstalled(FullProductName, out errorMessage) ||
                !Prerequisites.OrchestratorConfigLacksEncryptedSections(UpgradeCode, FullProductName, out errorMessage) ||
                !Prerequisites.IsUrlRewriteInstalled(FullProductName, out errorMessage) ||
                !Prerequisites.IsDotNetFrameworkInstalled(FullProductName, out errorMessage) ||
                !Prerequisites.IsIISCoreModuleInstalled(FullProductName, out errorMessage) ||
                !Prerequisites.AreWindowsFeaturesInstalled(FullProductName, out errorMessage))
            {
                InteractionService.ShowMessageBox(errorMessage, DialogBoxType.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The message names the exported file's full path inside the chosen export folder.
        /// </summary>
        private void NotifyExportMsiParametersFile()
        {
            InteractionService.ShowMessageBox(() => string.Format(Resources.ParametersFileExportSuccess, OutputPatameterFilePath), DialogBoxType.Info, DialogBoxButtons.Ok);
        }

        /// <summary>
        /// Imports the parameters file; a failure is logged and shown, and false is returned.
        /// </summary>
        private bool TryImportParametersFile()
        {
            // Reading a missing file, malformed JSON, a missing Properties array or a duplicate
            // Name all throw inside ImportParametersFile and end up here.
            try
            {
                ImportParametersFile();
                return true;
            }
            catch (Exception ex)
            {
                InstallManager.LogException(ex);
                InteractionService.ShowMessageBox(ex.Message, DialogBoxType.Error);
                return false;
            }
        }

        /// <summary>
        /// Expects JSON with a Properties array of Name/Value objects, the format
        /// GetMsiParametersFileData's data is written in, and copies every known property into the
        /// settings pages. Dictionary.Add throws on a repeated Name.
        /// </summary>
        private void ImportParametersFile()
        {
            var json = JToken.Parse(File.ReadAllText(ParametersFileImportLocation));
            var properties = new Dictionary<string, string>();
            
            foreach (var item in json["Properties"])
            {
                properties.Add(item["Name"].ToString(), item["Value"].ToString());
            }

            IISSettings.InstallationPath = properties.TryGetStringValue(InstallationPathPropertyName);
            IISSettings.WebsiteName = properties.TryGetStringValue(WebsiteNamePropertyName);
            IISSettings.HostName = properties.TryGetStringValue(HostNamePropertyName);
            IISSettings.WebsitePort = properties.TryGetStringValue(WebsitePortPropertyName);
            // Flags were written as "1" or "0", so only "1" counts as true.
            IISSettings.VerifyPortAvailability = properties.TryGetStringValue(VerifyPortAvailabilityPropertyName) == "1";
            IISSettings.AddFirewallRulesForPort = properties.TryGetStringValue(AddFirewallRulesForPortPropertyName) == "1";
            IISSettings.SSLCertificateIdentifier = properties.TryGetStringValue(SSLCertificateSubjectPropertyName);
            ApplicationPoolSettings.Name = properties.TryGetStringValue(ApplicationPoolNamePropertyName);
            ApplicationPoolSettings.Authentication = (properties.TryGetStringValue(ApplicationPoolAuthenticationPropertyName) == "APPPOOLIDENTITY" ? ApplicationPoolAuthentication.Identity : ApplicationPoolAuthentication.CustomAccount);
            ApplicationPoolSettings.Username = properties.TryGetStringValue(ApplicationPoolUsernamePropertyName);
            ApplicationPoolSettings.Password = properties.TryGetStringValue(ApplicationPoolPasswordPropertyName);
            SqlServerSettings.HostName = properties.TryGetStringValue(SqlServerHostNamePropertyName);
            SqlServerSettings.DatabaseName = properties.TryGetStringValue(SqlServerDatabaseNamePropertyName);
            SqlServerSettings.Authentication = (properties.TryGetStringValue(SqlServerAuthenticationPropertyName) == "SQL" ? SqlServerAuthentication.ServerAuthentication : SqlServerAuthentication.WindowsIntegrated);
            SqlServerSettings.Username = properties.TryGetStringValue(SqlServerUsernamePropertyName);
            SqlServerSettings.Password = properties.TryGetStringValue(SqlServerPasswordPropertyName);
            // Imported databases already exist from the primary node, so their state is not
            // checked as if they were new.
            SqlServerSettings.ValidateDatabaseState = false;
            IdentityServerSettings.DatabaseName = properties.TryGetStringValue(IdentityDatabaseNamePropertyName);
            IdentityServerSettings.OrchestratorPublicUrl = properties.TryGetStringValue(IdentityOrchestratorPublicUrlPropertyName);
            // The Identity account comes from the application pool keys, the same keys
            // GetMsiParametersFileData overwrites with the Identity account when those settings
            // are shown.
            IdentityServerSettings.Authentication = (properties.TryGetStringValue(ApplicationPoolAuthenticationPropertyName) == "APPPOOLIDENTITY" ? ApplicationPoolAuthentication.Identity : ApplicationPoolAuthentication.CustomAccount);
            IdentityServerSettings.Username = properties.TryGetStringValue(ApplicationPoolUsernamePropertyName);
            IdentityServerSettings.Password = properties.TryGetStringValue(ApplicationPoolPasswordPropertyName);
            IdentityServerSettings.ValidateDatabaseState = false;
            IdentityServerSettings.IsPageVisible = true;
            IdentityServerSettings.SigningCertificateIdentifier = properties.TryGetStringValue(IdentitySigningCertificateSubjectPropertyName);
            // The Identity page takes the site's SSL certificate subject as its certificate
            // identifier.
            IdentityServerSettings.OrchestratorCertificateIdentifier = properties.TryGetStringValue(SSLCertificateSubjectPropertyName);
            // An unparsable or missing storage type falls back to FileSystem; the storageType
            // variable is reused for the multi-node page below.
            StorageSettings.StorageType = (Enum.TryParse(properties.TryGetStringValue(StorageTypePropertyName), out OrchestratorStorageType storageType) ? storageType : OrchestratorStorageType.FileSystem);
            StorageSettings.StorageLocation = properties.TryGetStringValue(StorageLocationPropertyName);
            StorageSettings.IsPageVisible = false;
            ElasticSearchSettings.Url = properties.TryGetStringValue(ElasticSearchUrlPropertyName);
            ElasticSearchSettings.RequiresAuthentication = properties.TryGetStringValue(ElasticSearchRequiresAuthenticationPropertyName) == "1";
            ElasticSearchSettings.Username = properties.TryGetStringValue(ElasticSearchUsernamePropertyName);
            ElasticSearchSettings.Password = properties.TryGetStringValue(ElasticSearchPasswordPropertyName);
            // The chained assignment also fills the confirmation field, so the passwords-match
            // check passes for imported values.
            AuthenticationSettings.HostPassword = AuthenticationSettings.HostPasswordMatch = properties.TryGetStringValue(HostPasswordPropertyName);
            AuthenticationSettings.ResetAdminPassword = properties.TryGetStringValue(ResetAdminPasswordPropertyName) == "1";
            AuthenticationSettings.DefaultTenantPassword = AuthenticationSettings.DefaultTenantPasswordMatch = properties.TryGetStringValue(DefaultTenantPasswordPropertyName);
            AuthenticationSettings.ResetDefaultTenantPassword = properties.TryGetStringValue(ResetDefaultTenantPasswordPropertyName) == "1";
            AuthenticationSettings.EnableActiveDirectoryAuthentication = string.Equals(properties.TryGetStringValue(EnableActiveDirectoryAuthenticationPropertyName), true.ToString(), StringComparison.InvariantCultureIgnoreCase);
            AuthenticationSettings.ActiveDirectoryDomain = properties.TryGetStringValue(ActiveDirectoryDomainPropertyName);
            MultiNodeSettings.RedisHostName = properties.TryGetStringValue(RedisHostPropertyName);
            MultiNodeSettings.RedisPassword = properties.TryGetStringValue(RedisPasswordPropertyName);
            MultiNodeSettings.RedisPort = properties.TryGetStringValue(RedisPortPropertyName);
            MultiNodeSettings.StorageType = (Enum.TryParse(properties.TryGetStringValue(StorageTypePropertyName), out storageType) ? storageType : OrchestratorStorageType.FileSystem);
            MultiNodeSettings.StorageLocation = properties.TryGetStringValue(StorageLocationPropertyName);
            MultiNodeSettings.EncryptionKey = properties.TryGetStringValue(AppEncryptionKeyPropertyName);
            MultiNodeSettings.MachineValidationKey = properties.TryGetStringValue(AppMachineValidationKeyPropertyName);
            MultiNodeSettings.MachineDecryptionKey = properties.TryGetStringValue(AppMachineDecryptionKeyPropertyName);
            MultiNodeSettings.NugetPackagesKey = properties.TryGetStringValue(AppNugetPackagesPropertyName);
            MultiNodeSettings.NugetActivitiesKey = properties.TryGetStringValue(AppNugetActivitiesPropertyName);
            // Contains does a substring test on the comma-joined add-local list, for example
            // "OrchestratorFeature,InsightsFeature" enables Insights.
            InsightsSettings.Install = properties.TryGetStringValue(AddLocalKey).Contains(InsightsFeatureName);
            InsightsSettings.SqlServerHostName = properties.TryGetStringValue(InsightsSqlServerHostNamePropertyName);
            InsightsSettings.SqlServerDatabaseName = properties.TryGetStringValue(InsightsSqlServerDatabaseNamePropertyName);
            InsightsSettings.SqlServerAuthentication = (properties.TryGetStringValue(InsightsSqlServerAuthenticationPropertyName) == "SQL" ? SqlServerAuthentication.ServerAuthentication : SqlServerAuthentication.WindowsIntegrated);
            InsightsSettings.SqlServerUsername = properties.TryGetStringValue(InsightsSqlServerUsernamePropertyName);
            InsightsSettings.SqlServerPassword = properties.TryGetStringValue(InsightsSqlServerPasswordPropertyName);
            InsightsSettings.ValidateDatabaseState = false;
            TestAutomationSettings.Install = properties.TryGetStringValue(AddLocalKey).Contains(TestAutomationFeatureName);
            TestAutomationSettings.SqlServerHostName = properties.TryGetStringValue(TestAutomationSqlServerHostNamePropertyName);
            TestAutomationSettings.SqlServerDatabaseName = properties.TryGetStringValue(TestAutomationSqlServerDatabaseNamePropertyName);
            TestAutomationSettings.SqlServerAuthentication = (properties.TryGetStringValue(TestAutomationSqlServerAuthenticationPropertyName) == "SQL" ? SqlServerAuthentication.ServerAuthentication : SqlServerAuthentication.WindowsIntegrated);
            TestAutomationSettings.SqlServerUsername = properties.TryGetStringValue(TestAutomationSqlServerUsernamePropertyName);
            TestAutomationSettings.SqlServerPassword = properties.TryGetStringValue(TestAutomationSqlServerPasswordPropertyName);
            TestAutomationSettings.ValidateDatabaseState = false;
        }

        /// <summary>
        /// Builds the property set for the parameters file. Uninstall yields an empty set.
        /// Otherwise it writes the feature lists, settings for newly added features, storage
        /// changes on Modify, full site settings on Install, and the secondary-node marker when
        /// that scenario applies.
        /// </summary>
        protected override Dictionary<string, string> GetMsiParametersFileData()
        {
            if (CurrentAction == LaunchAction.Uninstall)
            {
                return new Dictionary<string, string>();
            }
            
            // For example, Orchestrator and Identity Local with Insights Absent gives an add-local
            // list "OrchestratorFeature,IdentityFeature" and a remove list "InsightsFeature", in
            // the dictionary's enumeration order.
            var data = new Dictionary<string, string>
            {
                [AddLocalKey] = string.Join(",", RequestedFeatures.Where(f => f.Value == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Local).Select(f => f.Key)),
                [RemoveKey] = string.Join(",", RequestedFeatures.Where(f => f.Value == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Absent).Select(f => f.Key))
            };

            // The indexer needs the key to exist; DetermineRequestedFeatures sets all four feature
            // names. Database settings are sent only when the feature is newly added, not when it
            // is already installed.
            if (RequestedFeatures[InsightsFeatureName] == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Local && !InstalledFeatures.Contains(InsightsFeatureName))
            {
                data[InsightsSqlServerHostNamePropertyName] = InsightsSettings.SqlServerHostName;
                data[InsightsSqlServerDatabaseNamePropertyName] = InsightsSettings.SqlServerDatabaseName;
                data[InsightsSqlServerAuthenticationPropertyName] = (InsightsSettings.SqlServerAuthentication == SqlServerAuthentication.ServerAuthentication ? "SQL" : "WINDOWS");
                data[InsightsSqlServerUsernamePropertyName] = InsightsSettings.SqlServerUsername;
                data[InsightsSqlServerPasswordPropertyName] = InsightsSettings.SqlServerPassword;
            }

            if (RequestedFeatures[TestAutomationFeatureName] == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Local && !InstalledFeatures.Contains(TestAutomationFeatureName))
            {
                data[TestAutomationSqlServerHostNamePropertyName] = TestAutomationSettings.SqlServerHostName;
                data[TestAutomationSqlServerDatabaseNamePropertyName] = TestAutomationSettings.SqlServerDatabaseName;
                data[TestAutomationSqlServerAuthenticationPropertyName] = (TestAutomationSettings.SqlServerAuthentication == SqlServerAuthentication.ServerAuthentication ? "SQL" : "WINDOWS");
                data[TestAutomationSqlServerUsernamePropertyName] = TestAutomationSettings.SqlServerUsername;
                data[TestAutomationSqlServerPasswordPropertyName] = TestAutomationSettings.SqlServerPassword;
            }

            // Storage is rewritten only on Modify and only for the legacy layout that
            // StorageRequiresWizardConfigurationChange detects.
            if (CurrentAction == LaunchAction.Modify && StorageRequiresWizardConfigurationChange)
            {
                data[StorageTypePropertyName] = StorageSettings.StorageType.ToString();
                data[StorageLocationPropertyName] = StorageSettings.StorageLocation;
            }

            // Site, pool, database, search and admin settings are sent only on Install; Modify
            // leaves the installed values as they are.
            if (CurrentAction == LaunchAction.Install)
            {
                data[InstallationPathPropertyName] = IISSettings.InstallationPath;
                data[WebsiteNamePropertyName] = IISSettings.WebsiteName;
                data[HostNamePropertyName] = IISSettings.HostName;
                data[WebsitePortPropertyName] = IISSettings.WebsitePort;
                data[VerifyPortAvailabilityPropertyName] = IISSettings.VerifyPortAvailability ? "1" : "0";
                data[AddFirewallRulesForPortPropertyName] = IISSettings.AddFirewallRulesForPort ? "1" : "0";
                data[SSLCertificateSubjectPropertyName] = IISSettings.SSLCertificateIdentifier;
                data[ApplicationPoolNamePropertyName] = ApplicationPoolSettings.Name;
                data[ApplicationPoolAuthenticationPropertyName] = (ApplicationPoolSettings.Authentication == ApplicationPoolAuthentication.Identity ? "APPPOOLIDENTITY" : "USER");
                data[ApplicationPoolUsernamePropertyName] = ApplicationPoolSettings.Username;
                data[ApplicationPoolPasswordPropertyName] = ApplicationPoolSettings.Password;
                data[SqlServerHostNamePropertyName] = SqlServerSettings.HostName;
                data[SqlServerDatabaseNamePropertyName] = SqlServerSettings.DatabaseName;
                data[SqlServerAuthenticationPropertyName] = (SqlServerSettings.Authentication == SqlServerAuthentication.ServerAuthentication ? "SQL" : "WINDOWS");
                data[SqlServerUsernamePropertyName] = SqlServerSettings.Username;
                data[SqlServerPasswordPropertyName] = SqlServerSettings.Password;
                data[ElasticSearchUrlPropertyName] = ElasticSearchSettings.Url;
                data[ElasticSearchRequiresAuthenticationPropertyName] = ElasticSearchSettings.RequiresAuthentication ? "1" : "0";
                data[ElasticSearchUsernamePropertyName] = ElasticSearchSettings.Username;
                data[ElasticSearchPasswordPropertyName] = ElasticSearchSettings.Password;
                data[HostPasswordPropertyName] = AuthenticationSettings.HostPassword;
                data[ResetAdminPasswordPropertyName] = AuthenticationSettings.ResetAdminPassword ? "1" : "0";
                data[DefaultTenantPasswordPropertyName] = AuthenticationSettings.DefaultTenantPassword;
                data[ResetDefaultTenantPasswordPropertyName] = AuthenticationSettings.ResetDefaultTenantPassword ? "1" : "0";
                data[EnableActiveDirectoryAuthenticationPropertyName] = (AuthenticationSettings.EnableActiveDirectoryAuthentication ? bool.TrueString.ToLower() : "");
                data[ActiveDirectoryDomainPropertyName] = AuthenticationSettings.ActiveDirectoryDomain;

                // Multi-node installs add the Redis, cluster storage and shared key settings, with
                // QUARTZ_CLUSTERED fixed at "1".
                if (IsMultiNodeInstall)
                {
                    data[RedisHostPropertyName] = MultiNodeSettings.RedisHostName;
                    data[RedisPasswordPropertyName] = MultiNodeSettings.RedisPassword;
                    data[RedisPortPropertyName] = MultiNodeSettings.RedisPort.ToString();
                    data[QuartzClusteredPropertyName] = "1";
                    data[StorageTypePropertyName] = MultiNodeSettings.StorageType.ToString();
                    data[StorageLocationPropertyName] = MultiNodeSettings.StorageLocation;
                    data[AppEncryptionKeyPropertyName] = MultiNodeSettings.EncryptionKey;
                    data[AppMachineValidationKeyPropertyName] = MultiNodeSettings.MachineValidationKey;
                    data[AppMachineDecryptionKeyPropertyName] = MultiNodeSettings.MachineDecryptionKey;
                    data[AppNugetActivitiesPropertyName] = MultiNodeSettings.NugetActivitiesKey;
                    data[AppNugetPackagesPropertyName] = MultiNodeSettings.NugetPackagesKey;
                }
            }

            if (RequestedFeatures[IdentityFeatureName] == Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Local && !InstalledFeatures.Contains(IdentityFeatureName))
            {
                data[IdentityDatabaseNamePropertyName] = IdentityServerSettings.DatabaseName;
                data[IdentityOrchestratorPublicUrlPropertyName] = IdentityServerSettings.OrchestratorPublicUrl;
                data[IdentitySigningCertificateSubjectPropertyName] = IdentityServerSettings.SigningCertificateIdentifier;
                // These assignments overwrite the application pool keys written earlier in the
                // same dictionary, so when the Identity account is shown its values win; for
                // example a pool set to "USER" becomes "APPPOOLIDENTITY" if the Identity page
                // chose that.
                if (IdentityServerSettings.AreSettingsVisibleAtUpgrade)
                {
                    data[ApplicationPoolAuthenticationPropertyName] = (IdentityServerSettings.Authentication == ApplicationPoolAuthentication.Identity ? "APPPOOLIDENTITY" : "USER");
                    data[ApplicationPoolUsernamePropertyName] = IdentityServerSettings.Username;
                    data[ApplicationPoolPasswordPropertyName] = IdentityServerSettings.Password;
                }
            }

            if (IsSecondaryNodeInstall)
            {
                data[SecondaryNodePropertyName] = "1";
            }

            return data;
        }

        /// <summary>
        /// Non-secondary installs clear the secondary-node flag and pass both the path of the
        /// parameters file to read and the path to export for other nodes.
        /// </summary>
        protected override Dictionary<string, string> GetMsiPackageProperties()
        {
            var properties = base.GetMsiPackageProperties();
            properties[SecondaryNodePropertyName] = string.Empty;
            properties[OrchestratorParametersFileKey] = MsiParametersFilePath;
            properties[OrchestratorOutputParametersFileKey] = OutputPatameterFilePath;

            return properties;
        }

        /// <summary>
        /// A secondary node reads the imported file directly and is given no output path.
        /// </summary>
        private Dictionary<string, string> GetSecondaryNodeMsiPackageProperties()
        {
            var properties = base.GetMsiPackageProperties();
            properties[SecondaryNodePropertyName] = "1";
            properties[OrchestratorParametersFileKey] = ParametersFileImportLocation;

            return properties;
        }

        /// <summary>
        /// Cleared first so feature states from an earlier run do not remain. Orchestrator and
        /// Identity are always Local; Insights and Test Automation follow their Install checkboxes,
        /// and Absent puts them into the remove list.
        /// </summary>
        protected override void DetermineRequestedFeatures()
        {
            RequestedFeatures.Clear();
            RequestedFeatures[OrchestratorFeatureName] = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Local;
            RequestedFeatures[IdentityFeatureName] = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Local;
            RequestedFeatures[InsightsFeatureName] = InsightsSettings.Install ? Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Local : Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Absent;
            RequestedFeatures[TestAutomationFeatureName] = TestAutomationSettings.Install ? Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Local : Microsoft.Tools.WindowsInstallerXml.Bootstrapper.FeatureState.Absent;
        }

        /// <summary>
        /// Reads the installed features and sets which pages and options the upgrade or change
        /// wizard shows. Without a bootstrapper it shows the Identity and storage pages and stops.
        /// </summary>
        protected override void PopulateFromInstalledFeatures(bool forUpgrade)
        {
            GetInstalledFeatures();

            if (Bootstrapper == null)
            {
                IdentityServerSettings.IsPageVisible = true;
                IdentityServerSettings.AreSettingsVisibleAtUpgrade = true;
                StorageSettings.IsPageVisible = true;
                return;
            }

            // An installed tool stays selected and locked; a tool that is not installed can be
            // chosen.
            InsightsSettings.IsInstalled = InstalledFeatures.Contains(InsightsFeatureName);
            InsightsSettings.Install = InsightsSettings.IsInstalled;
            InsightsSettings.AllowConfigure = !InsightsSettings.IsInstalled;
            TestAutomationSettings.IsInstalled = InstalledFeatures.Contains(TestAutomationFeatureName);
            TestAutomationSettings.Install = TestAutomationSettings.IsInstalled;
            TestAutomationSettings.AllowConfigure = !TestAutomationSettings.IsInstalled;
            // Identity account fields are shown only when upgrading from a lower version that
            // lacks Identity; the Identity page is shown whenever Identity is missing.
            IdentityServerSettings.AreSettingsVisibleAtUpgrade = InstalledPackageState == InstalledPackageState.LowerVersionInstalled && !InstalledFeatures.Contains(IdentityFeatureName);
            IdentityServerSettings.IsPageVisible = !InstalledFeatures.Contains(IdentityFeatureName);
            StorageSettings.IsPageVisible = StorageRequiresWizardConfigurationChange;

            // The old connection string supplies the Identity database values and the Test
            // Automation SQL host, so it is read when either of them needs a value; a missing
            // web.config throws out of this method.
            if (IdentityServerSettings.AreSettingsVisibleAtUpgrade || !TestAutomationSettings.IsInstalled)
            {
                ReadOldOrchestratorDatabaseConnectionString();
            }

            RaisePropertyChanged(nameof(IdentityRequiresWizardConfigurationChange));
        }

        /// <summary>
        /// Returns the website name stored under OrchestratorRegistryKeyPath.
        /// </summary>
        private string ReadWebsiteName()
        {
            return RegistryHelper.GetStringValueFromRegistry(OrchestratorRegistryKeyPath, WebsiteNameKeyValue);
        }

        /// <summary>
        /// Fills the Identity and Test Automation settings from the installed web.config connection
        /// string; it throws when the file is absent and does nothing without a bootstrapper.
        /// </summary>
        private void ReadOldOrchestratorDatabaseConnectionString()
        {
            if (Bootstrapper == null)
            {
                return;
            }

            var orchestratorWebConfigPath = Path.Combine(RegistryTools.GetOrchestratorInstallationPath(), WebConfigFileName);

            if (File.Exists(orchestratorWebConfigPath))
            {
                var databaseConnectionString = ConfigHelper.FromFile(orchestratorWebConfigPath).GetXmlAttributeValue(OrchestratorConnectionStringXPath);

                if (!string.IsNullOrWhiteSpace(databaseConnectionString))
                {
                    // For example "Data Source=sql01;Initial Catalog=Main" gives host "sql01" and
                    // database "Main".
                    var sqlConnectionBuilder = new SqlConnectionStringBuilder(databaseConnectionString);

                    IdentityServerSettings.OrchestratorDatabaseName = sqlConnectionBuilder.InitialCatalog;
                    IdentityServerSettings.DatabaseName = sqlConnectionBuilder.InitialCatalog;
                    IdentityServerSettings.OrchestratorDatabaseConnectionString = databaseConnectionString;
                    TestAutomationSettings.SqlServerHostName = sqlConnectionBuilder.DataSource;
                }
            }
            else
            {
                throw new Exception($"Cannot find file '{orchestratorWebConfigPath}' to read the existing Orchestrator database connection string.");
            }
        }

        /// <summary>
        /// Read on every access from the machine's TCP/IP parameters, with no caching.
        /// </summary>
        private static string TcpIpDomain
        {
            get { return Microsoft.Win32.Registry.LocalMachine.OpenSubKey(TcpIpDomainRegistryPath).GetValue(TcpIpDomainRegistryValueName).ToString(); }
        }

        /// <summary>
        /// Appends the DNS domain when one is set; for example machine "WEB01" and domain
        /// "corp.local" give "WEB01.corp.local", and an empty domain gives "WEB01".
        /// </summary>
        private static string DefaultWebsiteHost
        {
            get
            {
                return string.IsNullOrWhiteSpace(TcpIpDomain)
                   ? Environment.MachineName
                   : $"{Environment.MachineName}.{TcpIpDomain}";
            }
        }

        #endregion
    }
}
