/*
 * Serves as a test base that fills the inherited `_serviceLocator` with two kinds of services:
 * real implementations of infrastructure services, and Moq mocks for the Studio shell, project,
 * dialog, governance and source control services. `RegisterServices` first fixes the profile key
 * on the profile mock, then runs the base registrations and adds concrete type, named and factory
 * registrations. After that it calls `ServiceRegistry.Register`, and it finishes with
 * `SetupShellMocks`, which registers each mock's `Object` as an instance. Because the mocks are
 * protected fields and the registered objects are those same instances, derived tests can call
 * `Setup` or `Verify` on the fields and affect what resolved consumers see.
 */
using System.IO.Abstractions;
using Moq;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Shared.Interfaces;
using UiPath.Studio.App.Credentials;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.MVVM.Services;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.App.Desktop.Wrappers;
using UiPath.Studio.App.License;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.App.Wrappers;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop.Wrappers;
using UiPath.Studio.Contracts.EnvironmentSync;
using UiPath.Studio.Contracts.FileSystem;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Core.Profile;
using UiPath.Studio.Core.StudioApplication;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Contracts.Settings;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.Shell.Services;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Interfaces;
using UiPath.Studio.Shared.MVVM.Services;
using UiPath.Studio.Shared.Service_Pipeline;
using UiPath.Studio.Shared.Services;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.ContractsImplementations;
using UiPath.Studio.Tests.Common;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.App.Processes;
using UiPath.Studio.App.Publish;
using UiPath.Studio.App.Validation;
using UiPath.Studio.App.URL;
using UiPath.Studio.App.Configuration;
using UiPath.Service.Api;
using UiPath.Studio.Shared.Settings;

namespace UiPath.Studio.SourceControl.Shared.Tests
{
    /// <summary>
    /// Derived test classes inherit both the populated service locator and direct handles to every
    /// mock it hands out.
    /// </summary>
    public class ShellMinimalMocksTest : ManualMockTestBase
    {
        /// <summary>
        /// Created when the test object is constructed, so a test class can add setups before
        /// `RegisterServices` runs.
        /// </summary>
        protected Mock<IApplicationCommands> _applicationCommands = new Mock<IApplicationCommands>();
        protected Mock<IApplicationInfoService> _applicationInfoService = new Mock<IApplicationInfoService>();
        protected Mock<IApplicationStateService> _applicationStateService = new Mock<IApplicationStateService>();
        protected Mock<IApplicationWindowStateService> _applicationWindowStateService = new Mock<IApplicationWindowStateService>();
        protected Mock<IBusyService> _busyService = new Mock<IBusyService>();
        protected Mock<ICredentialsManagerService> _credentialsManager = new Mock<ICredentialsManagerService>();
        protected Mock<IDialogService> _dialogService = new Mock<IDialogService>();
        protected Mock<IDiffService> _diffService = new Mock<IDiffService>();
        protected Mock<IDocumentService> _documentService = new Mock<IDocumentService>();
        protected Mock<IEmptyTemplateCommandService> _emptyTemplateCommandService = new Mock<IEmptyTemplateCommandService>();
        protected Mock<IErrorsServicesRepository> _errorsServicesRepository = new Mock<IErrorsServicesRepository>();
        /// <summary>
        /// These are test helper types rather than `Mock&lt;T&gt;`, yet each exposes an `Object`
        /// that `SetupShellMocks` registers like the other mocks.
        /// </summary>
        protected ExtendedFileSystemMock _extendedFileSystemMock = new ExtendedFileSystemMock();
        protected FileSystemMock _fileSystemMock = new FileSystemMock();
        protected Mock<IGovernanceGenerator> _governanceGenerator = new Mock<IGovernanceGenerator>();
        protected Mock<IGovernanceService> _governanceService = new Mock<IGovernanceService>();
        protected Mock<IIconTools> _iconTools = new Mock<IIconTools>();
        protected Mock<ILicenseInfoService> _licenseInfoService = new Mock<ILicenseInfoService>();
        protected Mock<ILoadingFormService> _loadingFormService = new Mock<ILoadingFormService>();
        /// <summary>
        /// Left null by the field initializers. `SetupShellMocks` assigns this field and the next
        /// one from `TestMessageBoxUtils.CreateMocks`, so they cannot be used before registration
        /// has run.
        /// </summary>
        protected Mock<IMessageBoxBuilder> _messageBoxBuilder;
        protected Mock<IMessageBoxService> _messageBoxService;
        protected Mock<IOutputLoggerService> _outputLoggerService = new Mock<IOutputLoggerService>();
        protected Mock<IProfile> _profile = new Mock<IProfile>();
        protected Mock<IProfileLoader> _profileLoader = new Mock<IProfileLoader>();
        protected Mock<IProjectService> _projectService = new Mock<IProjectService>();
        protected Mock<IProjectUIService> _projectUiService = new Mock<IProjectUIService>();
        protected Mock<IResourceIconsService> _resourceIconsService = new Mock<IResourceIconsService>();
        protected Mock<IRibbonManagementService> _ribbonManagementService = new Mock<IRibbonManagementService>();
        protected Mock<ISettingsService> _settingsService = new Mock<ISettingsService>();
        protected Mock<IShortcutService> _shortCutService = new Mock<IShortcutService>();
        protected Mock<ISourceControlGovernanceService> _sourceControlGovernanceService = new Mock<ISourceControlGovernanceService>();
        protected Mock<ISourceControlService> _sourceControlService = new Mock<ISourceControlService>();
        protected Mock<IStatusBarService> _statusBarService = new Mock<IStatusBarService>();
        protected Mock<IStudioApplication> _studioApplication = new Mock<IStudioApplication>();
        protected Mock<ITelemetryProviderExtended> _telemetryProvider = new Mock<ITelemetryProviderExtended>();
        protected Mock<IThemeService> _themeService = new Mock<IThemeService>();
        protected Mock<IToolWindowService> _toolWindowService = new Mock<IToolWindowService>();
        protected Mock<IWindow> _window = new Mock<IWindow>();
        protected Mock<IWindowFactory> _windowFactory = new Mock<IWindowFactory>();
        
        
        /// <summary>
        /// Derived classes override this to run with another profile. The value is read once, when
        /// `RegisterServices` sets up `_profile`.
        /// </summary>
        protected virtual string ProfileKey { get; set; } = "Development";

        protected override void RegisterServices()
        {
            // `Returns` captures the current value of `ProfileKey`, so changing the property after
            // this point does not change what `_profile` reports.
            _profile.Setup(s => s.ProfileKey).Returns(ProfileKey);
            base.RegisterServices();

            // `PerScope` registrations pass a lifetime hint, whereas `CommandFactory` is
            // registered without one and gets whatever default the locator applies.
            _serviceLocator.RegisterType<IDispatcherService, DispatcherService>(RegistrationType.PerScope);
            _serviceLocator.RegisterType<IDispatcherFactory, DispatcherFactory>(RegistrationType.PerScope);
            _serviceLocator.RegisterType<ICommandFactory, CommandFactory>();

            // Concrete file system types are registered here. `SetupShellMocks` later also
            // registers the file system mock objects, and those registrations come after these.
            _serviceLocator.RegisterType<IFileSystem, FileSystem>();
            // One `ExtendedFileSystem` registration serves both `IExtendedFileSystem` and
            // `IExtendedFileSystemBase`.
            _serviceLocator.RegisterType<IExtendedFileSystem, IExtendedFileSystemBase, ExtendedFileSystem>(RegistrationType.PerScope);

            _serviceLocator.RegisterType<IEnvironment, EnvironmentWrapper>();
            _serviceLocator.RegisterType<ITypeDescriptor, TypeDescriptorWrapper>();
            _serviceLocator.RegisterType<IPathConstants, PathConstants>();
            _serviceLocator
                .RegisterType<IAppConfiguration, AppConfiguration>();
            _serviceLocator.RegisterType<IAppLauncherService, AppLauncherService>(RegistrationType.PerScope);
            _serviceLocator.RegisterType<ICopyProjectFolderStrategy, DefaultCopyProjectFolderStrategy>(RegistrationType.PerScope);

            _serviceLocator.RegisterType<IUrlService, DevelopmentUrlService>(RegistrationType.PerScope);
            _serviceLocator.RegisterType<IConsole, ConsoleWrapper>();

            // Runs after the infrastructure registrations above and before the remaining ones,
            // handing the same locator to the shared registry.
            ServiceRegistry.Register(_serviceLocator);

            _serviceLocator.RegisterType<ITaskCompletionSourceUtils, TaskCompletionSourceUtils>();

            // Each validation rule class is registered under its own concrete type as a singleton,
            // so every consumer shares one instance.
            _serviceLocator.RegisterType<PathValidationRules>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<NewFileValidationRules>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<NewFolderValidationRules>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<NewProjectValidationRules>(RegistrationType.Singleton);
            _serviceLocator.RegisterType<IconValidationRules>(RegistrationType.Singleton);

            // The same implementation is registered under four names: "Process", "Library",
            // "Objects" and "Template". Callers must resolve `IProjectVersionService` by one of
            // these names.
            _serviceLocator.RegisterNamedType<IProjectVersionService, ProjectVersionService>("Process");
            _serviceLocator.RegisterNamedType<IProjectVersionService, ProjectVersionService>("Library");
            _serviceLocator.RegisterNamedType<IProjectVersionService, ProjectVersionService>("Objects");
            _serviceLocator.RegisterNamedType<IProjectVersionService, ProjectVersionService>("Template");
            
            // The factory runs at resolution time, so `IStudioEvents` must already be resolvable
            // whenever `IStudioOperations` is first requested.
            _serviceLocator.RegisterType<IStudioOperations>(resolver => StudioOperationsProxyFactory.Create(resolver.ResolveType<IStudioEvents>()), RegistrationType.PerScope);
            // The cast requires the object produced for `IStudioOperations` to also implement
            // `IStudioAgentOperations`; otherwise resolving this interface throws
            // `InvalidCastException`.
            _serviceLocator.RegisterType<IStudioAgentOperations>(resolver => (IStudioAgentOperations)resolver.ResolveType<IStudioOperations>(), RegistrationType.PerScope);
            // The factory ignores the resolver and builds the settings proxy from
            // `SettingsProxyFactory` alone.
            _serviceLocator.RegisterType<ISettingsOperations>(_ => SettingsProxyFactory.Create(), RegistrationType.PerScope);
            _serviceLocator.RegisterType<ICurrentDirectoryService, UiPath.Studio.App.Desktop.EnvironmentSync.CurrentDirectoryService>();
            _serviceLocator.RegisterType<ICurrentDirectoryHandler, UiPath.Studio.App.Desktop.EnvironmentSync.CurrentDirectoryHandler>(RegistrationType.Singleton);

            // Runs last, so every mock instance is registered after all type and factory
            // registrations above.
            SetupShellMocks();
        }

        private void SetupSettingsService()
        {
            // Registers the mock's object before its default is configured. This order is fine
            // because later configuration applies to that same registered instance.
            _serviceLocator.RegisterInstance(_settingsService.Object);
            // Any member of the settings mock that returns `ExperimentalFeaturesSettings` and has
            // no explicit setup returns this single shared instance instead of null. For example,
            // two different unset getters of that type both yield the same object.
            _settingsService.SetReturnsDefault(new ExperimentalFeaturesSettings());
        }

        /// <summary>
        /// Registers the `Object` of each mock field, so resolved services and the test fields
        /// refer to the same mock instances.
        /// </summary>
        private void SetupShellMocks()
        {
            _serviceLocator.RegisterInstance(_busyService.Object);
            _serviceLocator.RegisterInstance(_projectService.Object);
            _serviceLocator.RegisterInstance(_documentService.Object);
            _serviceLocator.RegisterInstance(_applicationInfoService.Object);
            _serviceLocator.RegisterInstance(_applicationStateService.Object);
            _serviceLocator.RegisterInstance(_applicationWindowStateService.Object);
            _serviceLocator.RegisterInstance(_resourceIconsService.Object);
            _serviceLocator.RegisterInstance(_fileSystemMock.Object);
            _serviceLocator.RegisterInstance(_extendedFileSystemMock.Object);

            (_messageBoxService, _messageBoxBuilder) = TestMessageBoxUtils.CreateMocks(true);
            // The message box service and builder mocks have just been created by
            // `TestMessageBoxUtils.CreateMocks` on the preceding line. Registering them here is
            // what makes these previously null fields usable.
            _serviceLocator.RegisterInstance(_messageBoxService.Object);
            _serviceLocator.RegisterInstance(_messageBoxBuilder.Object);
            _serviceLocator.RegisterInstance(_outputLoggerService.Object);
            _serviceLocator.RegisterInstance(_window.Object);
            _serviceLocator.RegisterInstance(_windowFactory.Object);
            _serviceLocator.RegisterInstance(_themeService.Object);
            _serviceLocator.RegisterInstance(_dialogService.Object);
            _serviceLocator.RegisterInstance(_ribbonManagementService.Object);
            _serviceLocator.RegisterInstance(_projectUiService.Object);
            SetupSettingsService();
            _serviceLocator.RegisterInstance(_statusBarService.Object);
            _serviceLocator.RegisterInstance(_studioApplication.Object);
            _serviceLocator.RegisterInstance(_sourceControlService.Object);
            _serviceLocator.RegisterInstance(_diffService.Object);

            _serviceLocator.RegisterInstance(_applicationCommands.Object);
            _serviceLocator.RegisterInstance(_sourceControlGovernanceService.Object);
            // `_credentialsManager` is registered under `ICredentialsManagerService`, the type its
            // `Mock` was created for.
            _serviceLocator.RegisterInstance(_credentialsManager.Object);
            _serviceLocator.RegisterInstance(_profileLoader.Object);
            _serviceLocator.RegisterInstance(_licenseInfoService.Object);


            _serviceLocator.RegisterInstance(_toolWindowService.Object);
            _serviceLocator.RegisterInstance(_shortCutService.Object);
            _serviceLocator.RegisterInstance(_emptyTemplateCommandService.Object);
            _serviceLocator.RegisterInstance(_loadingFormService.Object);

            _serviceLocator.RegisterInstance(_errorsServicesRepository.Object);
            _serviceLocator.RegisterInstance(_governanceService.Object);
            _serviceLocator.RegisterInstance(_governanceGenerator.Object);

            // The mock is typed as `ITelemetryProviderExtended`, so consumers resolving that
            // interface receive this mock's object.
            _serviceLocator.RegisterInstance(_telemetryProvider.Object);
            _serviceLocator.RegisterInstance(_iconTools.Object);
        }
    }
}
