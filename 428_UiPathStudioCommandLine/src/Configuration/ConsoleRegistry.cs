using System;
using UiPath.Project;
using UiPath.Project.Deploy;
using UiPath.Studio.Analytics;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Desktop.Console;
using UiPath.Studio.App.Desktop.MVVM.Services;
using UiPath.Studio.App.Desktop.NoOpImplementations;
using UiPath.Studio.App.License;
using UiPath.Studio.CommandLine.Application;
using UiPath.Studio.CommandLine.CLI;
using UiPath.Studio.CommandLine.NoOpImplementations;
using UiPath.Studio.CommandLine.Profile;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Application;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces.FindReferences;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Contracts.Settings;
using UiPath.Studio.Core.CommonServices;
using UiPath.Studio.Core.Configuration;
using UiPath.Studio.Core.Profile;
using UiPath.Studio.Core.Services;
using UiPath.Studio.Entities.Desktop.Installer.Services;
using UiPath.Studio.Governance;
using UiPath.Studio.Orchestrator.Cloud.Services;
using UiPath.Studio.ProjectPackager;
using UiPath.Studio.Shared.MVVM.Commands;
using UiPath.Studio.Shared.MVVM.Commands.Interfaces;
using UiPath.Studio.Shared.MVVM.Services;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.CommandLine.Configuration
{
    internal class ConsoleRegistry : ServiceRegistryBase
    {
        /// <summary>
        /// The locator is optional and is passed unchanged to the base constructor, which decides
        /// what a null locator means.
        /// </summary>
        internal ConsoleRegistry(IServiceLocator serviceLocator = null) : base(serviceLocator)
        {
        }

        /// <summary>
        /// The only profile-dependent registration here is the project packager's, which receives
        /// both the locator and the profile.
        /// </summary>
        protected override void RegisterForProfile(IServiceLocator locator, IProfile profile)
        {
            ProjectPackager.ServiceRegistry.RegisterForStudio(locator, profile);
        }

        /// <summary>
        /// Unlike RegisterForProfile, this uses the inherited ServiceLocator property rather than a
        /// parameter, and it needs no profile.
        /// </summary>
        protected override void RegisterWithoutActiveProfile()
        {
            ServiceLocator.RegisterType<IRegistryService, RegistryService>();
            // Governance registers its core services through its own static registry helper
            // against the same locator.
            UiPath.Studio.Governance.ServiceRegistry.RegisterCore(ServiceLocator);
            ServiceLocator.RegisterType<ISourceControlService, SourceControlService>();
            ServiceLocator.RegisterType<ITemplateService, TemplateService>();
            // Telemetry and the two analytics contracts get NoOp or Dummy implementations, so
            // consumers can still resolve them in the console host.
            ServiceLocator.RegisterType<ITelemetryProvider, NoOpTelemetryProvider>();
            ServiceLocator.RegisterType<IAnalyticsProvider, DummyAnalyticsProvider>();
            ServiceLocator.RegisterType<IAnalyticsContextProvider, DummyAnalyticsContextProvider>();
            ServiceLocator.RegisterType<IFileBackUpService, FileBackUpService>();
            ServiceLocator.RegisterType<IExecutionManagerService, ExecutionManagerService>();
            ServiceLocator.RegisterType<IDocumentService, DocumentService>();
            // Message boxes go to a console implementation instead of a desktop dialog.
            ServiceLocator.RegisterType<IMessageBoxService, ConsoleMessageBoxService>();
            ServiceLocator.RegisterType<IBusyService, BusyService>();
            ServiceLocator.RegisterType<IApplicationInfoService, ApplicationInfoService>();
            ServiceLocator.RegisterType<ILicenseInfoService, LicenseInfoService>();
            ServiceLocator.RegisterType<IOutputLoggerService, NoOpOutputLoggerService>();
            // A factory that returns null is registered instead of a service, so anything that
            // invokes Func<IErrorsService> receives null; the same pattern is used for the errors
            // repository, info bar, tool window, search index and dispatcher factory.
            ServiceLocator.RegisterInstance(new Func<IErrorsService>(() => null));
            ServiceLocator.RegisterInstance(new Func<IErrorsServicesRepository>(() => null));
            // This resolves to the NoOpImplementations class, which reports every document and
            // project as Valid.
            ServiceLocator.RegisterType<IProjectValidationService, ProjectValidationService>();
            ServiceLocator.RegisterType<IResourceIconsService, ResourceIconsService>();
            ServiceLocator.RegisterType<IExceptionService, ExceptionService>();
            // The base classes themselves are bound as the application state and project services.
            ServiceLocator.RegisterType<IApplicationStateService, ApplicationStateServiceBase>();
            ServiceLocator.RegisterType<IProjectService, ProjectServiceBase>();
            ServiceLocator.RegisterType<IDialogService, DialogService>();
            ServiceLocator.RegisterType<PackageExplorer.Core.Services.Interfaces.INuGetLicensesConfirmationService, NugetLicensesConfirmationService>();
            ServiceLocator.RegisterType<IStatusBarService, StatusBarService>();
            ServiceLocator.RegisterType<ILoadingFormService, NoOpLoadingFormService>();
            ServiceLocator.RegisterType<ICliInterpreter, CliInterpreter>();
            // These four concrete types are registered without an interface, so consumers resolve
            // them by class.
            ServiceLocator.RegisterType<ProjectMigrator>();
            ServiceLocator.RegisterType<ProjectPublisher>();
            ServiceLocator.RegisterType<DirectoryProjectSearcher>();
            ServiceLocator.RegisterType<OptionsProcessor>();
            ServiceLocator.RegisterType<IApplicationCommands, ApplicationCommandsService>();
            ServiceLocator.RegisterType<IProfileLoader, CLIProfileLoader>();
            ServiceLocator.RegisterType<ICommandManager, CommandManager>();
            ServiceLocator.RegisterType<IProjectUIService, ProjectUiService>();
            ServiceLocator.RegisterType<ISettingsUIService, SettingsUiService>();
            ServiceLocator.RegisterType<UiPath.Studio.App.Desktop.Windows.IWindowFactory, WindowFactory>();
            ServiceLocator.RegisterType<IProfileLoader, CLIProfileLoader>();
            ServiceLocator.RegisterType<IProfileKeyResolver, CliProfileKeyResolver>();
            ServiceLocator.RegisterType<IOpenCloseCommandsService, OpenCloseCommandsService>();
            ServiceLocator.RegisterType<IThemeService, ThemeService>();
            // Orchestrator's core registration runs before its full registration, in that order.
            UiPath.Studio.Orchestrator.ServiceRegistry.RegisterCore(ServiceLocator);
            UiPath.Studio.Orchestrator.ServiceRegistry.Register(ServiceLocator);
            ServiceLocator.RegisterType<IEntitiesManager, NoOpEntitiesManager>();
            // The PackageExplorer RegisterBefore step runs ahead of the ProjectPackageManager
            // binding below.
            UiPath.PackageExplorer.Core.Configuration.ServiceRegistry.RegisterBefore(ServiceLocator);
            ServiceLocator.RegisterType<IProjectPackageManager, ProjectPackageManager>();
            ServiceLocator.RegisterType<IExecutionCommandRepository<ExecutionCommandBase>, ExecutionCommandRepository>();
            ServiceLocator.RegisterInstance(new Func<IInfoBarService>(() => null));
            ServiceLocator.RegisterInstance(new Func<IToolWindowService>(() => null));
            // Each publish command type gets its own closed generic shell proxy binding.
            ServiceLocator.RegisterType<IShellServiceProxy<PublishProjectCommand>, ShellServiceProxy<PublishProjectCommand>>();
            ServiceLocator.RegisterType<IShellServiceProxy<PublishSettingsCommand>, ShellServiceProxy<PublishSettingsCommand>>();
            ServiceLocator.RegisterType<ISetupExtensionsService, SetupExtensionsService>();
            ServiceLocator.RegisterType<IGenericExtensionsService, GenericExtensionsService>();
            ServiceLocator.RegisterType<IToolsService, ToolsService>();
            ServiceLocator.RegisterType<IProfileSettingsMigrationService, ProfileSettingsMigrationService>();
            ServiceLocator.RegisterInstance(new Func<PackageExplorer.Core.Services.Interfaces.ISearchServiceIndex>(() => null));
            // The cloud resources UI and find-references view model are bound to NoOp classes,
            // since the console has no panels to show them.
            ServiceLocator.RegisterType<ICloudResourcesUiService, CloudResourcesUiServiceNoOp>();
            ServiceLocator.RegisterType<IFindReferencesViewModel, FindReferencesViewModelNoOp>();
            ServiceLocator.RegisterType<IProjectReloader, ProjectReloader>();
            ServiceLocator.RegisterInstance(new Func<IDispatcherFactory>(() => null));
        }
    }
}
