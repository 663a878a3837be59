/*
 * Adds test-management controls to the Studio ribbon and keeps their enabled state and visibility
 * in step with the application. Once the Studio start dialogs finish, the Solman IPC host is
 * started. Initialize hooks settings changes. On qualifying editions and profiles, ConstructUI
 * builds commands backed by the test manager service, a hidden ribbon group with a menu, a Solman
 * switch button and a tools dashboard entry. Opening or closing a project shows or hides the group
 * through the dispatcher. State, document, Solman and issue-key setting changes all lead to
 * UpdateCommands, which re-raises CanExecuteChanged and swaps the link and unlink buttons so only
 * one of them is visible.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using RestSharp;
using UiPath.Studio.Analytics;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.App.License;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Core.StudioApplication;
using UiPath.Studio.Plugin.TestManagement.Services;
using UiPath.Studio.Plugin.TMH.Services;
using LocalizationResources = UiPath.Studio.Plugin.TestManagement.LocalizationResources;

namespace UiPath.Studio.Plugin.TMH
{
    public class TestManagerPlugin : PluginBase
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly Contracts.Profile.IProfile _profile;
        private readonly IProjectService _projectService;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IRibbonManagementService _ribbonManagementService;
        private readonly ILicenseInfoService _licenseInfo;
        /// <summary>
        /// Used only by ConstructUIServices, to resolve the project settings page provider that is
        /// registered with the project service.
        /// </summary>
        private readonly IServiceResolver _serviceResolver;
        private readonly IApplicationCommands _applicationCommands;
        private readonly IDocumentService _documentService;
        private readonly IApplicationStateService _stateService;
        private readonly ISolmanService _solmanService;
        private readonly ISolmanIPCService _solmanIPCService;
        private readonly ISolmanRegistrationService _solmanRegistrationService;
        private readonly IRestartService _restartService;
        private readonly ITestManagerService _testManagerService;
        /// <summary>
        /// Set by Dispose so that a second call returns early.
        /// </summary>
        private bool _isDisposed;
        /// <summary>
        /// The link and unlink buttons are kept as fields because UpdateCommands flips their
        /// visibility after the ribbon is built. They stay null when ConstructUI returns early, and
        /// the settings handler checks for that.
        /// </summary>
        private ButtonDescription _linkTestIssueButton;
        private ButtonDescription _unlinkTestIssueButton;
        /// <summary>
        /// Kept so the project open and close handlers can toggle its visibility, and so its key
        /// can serve as the parent for the menu and the Solman button.
        /// </summary>
        private GroupDescription _testManagementGroup;

        public TestManagerPlugin(
            IApplicationInfoService applicationInfoService,
            Contracts.Desktop.IResourceIconsService resourceIconsService,
            Contracts.Profile.IProfile profile,
            IProjectService projectService,
            IDispatcherService dispatcherService,
            IServiceResolver serviceResolver,
            IRibbonManagementService ribbonManagementService,
            ILicenseInfoService licenseInfo,
            IApplicationCommands applicationCommands,
            IDocumentService documentService,
            IApplicationStateService stateService,
            ISolmanService solmanService,
            ISolmanIPCService solmanIPCService,
            ITestManagerService testManagerService,
            IStudioApplication studioApplication,
            ISolmanRegistrationService solmanRegistrationService,
            IRestartService restartService ) : base( applicationInfoService )
        {
            _resourceIconsService = resourceIconsService;
            _profile = profile;
            _projectService = projectService;
            _dispatcherService = dispatcherService;
            _serviceResolver = serviceResolver;
            _ribbonManagementService = ribbonManagementService;
            _licenseInfo = licenseInfo;
            _applicationCommands = applicationCommands;
            _documentService = documentService;
            _stateService = stateService;
            _solmanService = solmanService;
            _solmanIPCService = solmanIPCService;
            _testManagerService = testManagerService;
            _solmanRegistrationService = solmanRegistrationService;
            _restartService = restartService;

            // The Solman host is not started here. It starts only after Studio raises
            // StartDialogsCompleted.
            studioApplication.StartDialogsCompleted += this.StudioApplication_StartDialogsCompleted;
        }

        /// <summary>
        /// Async void because it is an event handler, so the caller does not wait for StartHost to
        /// finish.
        /// </summary>
        private async void StudioApplication_StartDialogsCompleted(object sender, EventArgs e)
        {
            await this.HandleSolmanIntegration();
        }

        public string Key => "TestManagerPlugin";
        public override string Name => "TestManagerPlugin";
        public override Version Version => new Version("1.0");

        /// <summary>
        /// Only records the disposed state. Repeated calls do nothing more.
        /// </summary>
        public override void Dispose()
        {
            if( _isDisposed )
                return;

            _isDisposed = true;
        }

        /// <summary>
        /// Runs only for non-Community editions on the "StudioPro" profile. Otherwise no commands
        /// or buttons are created, so the settings handler skips UpdateCommands.
        /// </summary>
        protected override async void ConstructUI()
        {
            // Both conditions must hold to continue: any Community license, or any profile key
            // other than exactly "StudioPro", ends construction before any command, button or
            // project event subscription exists.
            if( _licenseInfo.License.Edition == Edition.Community || !string.Equals(_profile.ProfileKey, "StudioPro"))
                return;

            // Commands must exist before the button descriptions below are built, because each
            // button takes its Command from these properties.
            this.InitializeCommands();
            this.AddThemeIcons();

            // Created hidden, so it stays invisible until ProjectOpened sets IsVisible to true.
            this._testManagementGroup = new GroupDescription
            {
                Label = LocalizationResources.strings.TestManagerManagementGroup_Label,
                IsVisible = false,
                AutomationId = "Ribbon_TestManagerGroup"
            };
            // Places the group on the Design tab directly after the Validate group.
            this._ribbonManagementService.AddGroup( this._testManagementGroup, KnownUIElements.DesignTab, KnownUIElements.ValidateGroup, InsertPostion.After );

            var testManagerMenu = new MenuDescription
            {
                IconBrush = _resourceIconsService.GetBrushFromKey( "RibbonTMHIcon" ),
                Label = LocalizationResources.strings.TestManagerMenu_Label,
                Tooltip = LocalizationResources.strings.TestManagerMenu_Tooltip,
                AutomationId = "Ribbon_TestManagerMenu"
            };

            var createTestIssueButton = new ButtonDescription
            {
                Command = CreateTestIssueCommand,
                IconBrush = _resourceIconsService.GetBrushFromKey( "RibbonCreateTestIssueIcon" ),
                Label = LocalizationResources.strings.CreateTestIssue_Label,
                AutomationId = "Ribbon_TestManager_CreateTest"
            };

            this._linkTestIssueButton = new ButtonDescription
            {
                Command = this.LinkTestIssueCommand,
                IconBrush = _resourceIconsService.GetBrushFromKey( "RibbonLinkTestIssueIcon" ),
                Label = LocalizationResources.strings.LinkTestIssue_Label,
                AutomationId = "Ribbon_TestManager_LinkTest"
            };

            this._unlinkTestIssueButton = new ButtonDescription
            {
                Command = UnlinkTestIssueCommand,
                IconBrush = _resourceIconsService.GetBrushFromKey( "RibbonUnlinkTestIssueIcon" ),
                Label = LocalizationResources.strings.UnlinkTestIssue_Label,
                AutomationId = "Ribbon_TestManager_UnlinkTest"
            };

            var openTestIssueButton = new ButtonDescription
            {
                Command = OpenTestIssueCommand,
                IconBrush = _resourceIconsService.GetBrushFromKey( "RibbonOpenTestIssueIcon" ),
                Label = LocalizationResources.strings.OpenTestIssue_Label,
                AutomationId = "Ribbon_TestManager_OpenTest"
            };

            // Reuses the application's project settings command and passes the test manager tab
            // name as the parameter, so the settings open on that tab.
            var testManagerSettingsButton = new ButtonDescription
            {
                Label = LocalizationResources.strings.TestManagerSettingsLabel,
                IconBrush = _resourceIconsService.GetBrushFromKey( "SettingsMenuIcon" ),
                Command = _applicationCommands.OpenProjectSettingsCommand,
                CommandParameter = LocalizationResources.strings.ProjectSettings_TestManagerTabName,
                Tooltip = LocalizationResources.strings.TestManagerSettingsTooltip,
                AutomationId = "Ribbon_TestManager_Settings"
            };

            // The menu goes into the group, and the four buttons go into the menu by its key. The
            // create-test-issue button is built above but is not added to the ribbon here.
            _ribbonManagementService.AddControl( testManagerMenu, _testManagementGroup.Key );
            _ribbonManagementService.AddMenuItem( _linkTestIssueButton, testManagerMenu.Key );
            _ribbonManagementService.AddMenuItem( _unlinkTestIssueButton, testManagerMenu.Key );
            _ribbonManagementService.AddMenuItem( openTestIssueButton, testManagerMenu.Key );
            _ribbonManagementService.AddMenuItem( testManagerSettingsButton, testManagerMenu.Key );

            // The registration tile goes into the Tools grid, outside the test management group.
            this.AddCustomTools();

            this.CreateSwitchToSolmanButton();

            // These subscriptions come last, so a project opened before this point does not reveal
            // the group.
            this._projectService.ProjectOpened += ProjectOpened;
            this._projectService.ProjectClosed += ProjectClosed;
        }

        private void CreateSwitchToSolmanButton()
        {
            var switchToSolmanButton = new ButtonDescription
            {
                Command = SwitchToSolmanCommand,
                Label = LocalizationResources.strings.SwitchToSolman_Label,
                IconBrush = this._resourceIconsService.GetBrushFromKey( "RibbonSwitchToSolmanIcon" ),
            };
            // Binds the button's IsVisible to SolmanIntegrationIsActive, so the button shows only
            // while the Solman integration is active. Its command is further gated by
            // CanExecuteSwitchToSolman.
            this._solmanIPCService.BindPropertyTo( s => s.SolmanIntegrationIsActive, switchToSolmanButton, b => b.IsVisible );
            switchToSolmanButton.AutomationId = "Ribbon_TestManager_SwitchToSolman";

            this._ribbonManagementService.AddControl( switchToSolmanButton, _testManagementGroup.Key);
        }

        private void AddCustomTools()
        {
            var registerSolmanControl = new DashboardButtonDescription
            {
                Command = RegisterSolmanCommand,
                Title = LocalizationResources.strings.Solman_Registration_Title,
                Description = LocalizationResources.strings.Solman_Registration_Description,
                IconBrush = _resourceIconsService.GetBrushFromKey( "RegisterSolmanIcon" ),
                AutomationId = "Ribbon_TestManager_RegisterToSolman"
            };

            this._ribbonManagementService.AddControl( registerSolmanControl, KnownUIElements.ToolsGrid );
        }

        /// <summary>
        /// Starts the Solman IPC host. This runs from the StartDialogsCompleted handler, whether or
        /// not ConstructUI built any UI.
        /// </summary>
        private async Task HandleSolmanIntegration()
        {
            await this._solmanIPCService.StartHost();
        }

        protected override void ConstructUIServices()
        {
            // Registers the test manager project settings page provider with low priority.
            _projectService.RegisterService( this._serviceResolver.ResolveType<IProjectSettingsPageProvider>(), ServicePriority.Low );
        }

        protected override Task Initialize()
        {
            // With no settings service, nothing is subscribed, and issue-key changes never trigger
            // UpdateCommands.
            if( this._testManagerService.SettingsService != null )
            {
                this._testManagerService.SettingsService.PropertyChanged += SettingsService_PropertyChanged;
            }

            return Task.CompletedTask;
        }

        private void SettingsService_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            // Reacts only to the issue-key property. The null check on the unlink button skips
            // UpdateCommands when ConstructUI returned early and the commands were never created.
            if( e.PropertyName == _testManagerService.SettingsService.NameOfTestManagerIssueKey && this._unlinkTestIssueButton != null )
            {
                this.UpdateCommands();
            }
        }

        protected void ProjectOpened( object sender, EventArgs e )
        {
            // Marshals the visibility change through the dispatcher, since project events may be
            // raised off the UI thread.
            _dispatcherService.BeginInvoke(() =>
            {
                _testManagementGroup.IsVisible = true;
            }, true);
        }

        protected void ProjectClosed( object sender, EventArgs e )
        {
            _dispatcherService.BeginInvoke(() =>
            {
                _testManagementGroup.IsVisible = false;
            }, true);
        }

        private void AddThemeIcons()
        {
            // The full assembly name goes into the pack URI, so the icon dictionary resolves from
            // this plugin's own assembly.
            var assemblyName = Assembly.GetExecutingAssembly().FullName;
            var dictionaryShortName = "BaseIcons.xaml";
            try
            {
                _resourceIconsService.AddResourceUri( new Uri( $"pack://application:,,,/{assemblyName};component/Resources/{dictionaryShortName}" ) );
            }
            catch( Exception e )
            {
                // A failure is traced and swallowed, so ConstructUI goes on building the ribbon
                // without these icons.
                UiPath.Shared.ExceptionMethods.Trace( e, $"Could not resolve Resources\\{dictionaryShortName} for {assemblyName}" );
            }
        }

        public TaskCommand CreateTestIssueCommand { get; private set; }
        public TaskCommand LinkTestIssueCommand { get; private set; }
        public TaskCommand UnlinkTestIssueCommand { get; private set; }
        /// <summary>
        /// A plain Command rather than a TaskCommand, so opening an issue runs through the
        /// synchronous service method.
        /// </summary>
        public Command OpenTestIssueCommand { get; private set; }
        public TaskCommand SwitchToSolmanCommand { get; private set; }
        public TaskCommand RegisterSolmanCommand { get; private set; }

        private void InitializeCommands ()
        {
            this.CreateTestIssueCommand = new TaskCommand(this._testManagerService.CreateTestIssue,
                this._testManagerService.CanExecuteCreateTestIssue );

            this.LinkTestIssueCommand = new TaskCommand( this._testManagerService.LinkTestIssue,
                this._testManagerService.CanExecuteLinkTestIssue );

            this.UnlinkTestIssueCommand = new TaskCommand( this._testManagerService.UnlinkTestIssue,
                this._testManagerService.CanExecuteUnlinkTestIssue );

            this.OpenTestIssueCommand = new Command( this._testManagerService.OpenTestIssue,
                    this._testManagerService.CanExecuteOpenTestIssue );

            this.SwitchToSolmanCommand = new TaskCommand( this.SwitchToSolmanCommandExecute,
                this.CanExecuteSwitchToSolman );

            // Has no CanExecute predicate, so it is always enabled. Each execution is also tagged
            // for analytics under "RegisterSolman".
            this.RegisterSolmanCommand = new TaskCommand( RegisterSolmanCommandExecute ).WithAnalytics("RegisterSolman");

            // These handlers are attached only when ConstructUI passes its edition and profile
            // check, so UpdateCommands never runs against null commands from them.
            this._stateService.PropertyChanged += StateService_PropertyChanged;

            this._documentService.ActiveDocumentChanged +=DocumentService_ActiveDocumentChanged;
            this._documentService.DocumentCreated += DocumentService_DocumentCreated;
            this._solmanService.PropertyChanged += SolmanService_PropertyChanged;
        }

        /// <summary>
        /// Any Solman property change re-evaluates every command, including the switch command,
        /// which depends on SolmanIsConnected.
        /// </summary>
        private void SolmanService_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            this.UpdateCommands();
        }

        private async Task RegisterSolmanCommandExecute()
        {
            // The restart prompt appears only after a successful COM registration. A false result
            // ends the command silently.
            bool registerSuccessful = await this._solmanRegistrationService.RegisterCOMComponent();
            if( registerSuccessful )
            {
                this._restartService.ShowRestartDialog( LocalizationResources.strings.SolmanRegistration_Success );
            }
        }

        private async Task SwitchToSolmanCommandExecute()
        {
            // Passes true to ReturnToSolman.
            await _solmanService.ReturnToSolman( true );
        }

        private bool CanExecuteSwitchToSolman()
        {
            // Both flags must be true. For example, an active integration with no Solman
            // connection leaves the command disabled.
            return this._solmanIPCService.SolmanIntegrationIsActive && this._solmanService.SolmanIsConnected;
        }

        /// <summary>
        /// Returns a completed Task because the event's delegate type returns Task.
        /// </summary>
        private Task DocumentService_ActiveDocumentChanged( object sender, ChangeEventArgs<IDocument> e )
        {
            this.UpdateCommands();
            return Task.CompletedTask;
        }

        private void DocumentService_DocumentCreated( object sender, DocumentEventArgs e )
        {
            this.UpdateCommands();
        }

        private void StateService_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            this.UpdateCommands();
        }

        /// <summary>
        /// Re-raises CanExecuteChanged on all six commands so bound ribbon controls query their
        /// predicates again.
        /// </summary>
        private void UpdateCommands()
        {
            this.CreateTestIssueCommand.RaiseCanExecuteChanged();
            this.LinkTestIssueCommand.RaiseCanExecuteChanged();
            this.UnlinkTestIssueCommand.RaiseCanExecuteChanged();
            this.OpenTestIssueCommand.RaiseCanExecuteChanged();
            this.SwitchToSolmanCommand.RaiseCanExecuteChanged();
            this.RegisterSolmanCommand.RaiseCanExecuteChanged();

            // Exactly one of the two buttons is visible. When unlinking is possible, for example
            // because the current item already has an issue key, Unlink shows and Link hides.
            // Otherwise the reverse.
            if( this._testManagerService.CanExecuteUnlinkTestIssue())
            {
                this._unlinkTestIssueButton.IsVisible = true;
                this._linkTestIssueButton.IsVisible = false;
            }
            else
            {
                this._unlinkTestIssueButton.IsVisible = false;
                this._linkTestIssueButton.IsVisible = true;
            }
        }


    }
}
