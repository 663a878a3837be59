/*
 * Registers and wires the QA plugin's services into the Studio host, in stages that the host calls
 * separately. The methods taking an IServiceLocator only map types. The methods taking an
 * IServiceResolver resolve those types and hand the instances to host aggregators, the project
 * service, the document service, the template and dialog services and the tool window service.
 * Each resolving stage must therefore run after the registration it depends on. Every stage except
 * RegisterDesignerConfiguration checks the profile: a few project types need only a Pro-compatible
 * profile, and the rest need a Pro profile.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Recents;
using UiPath.Studio.Contracts.Toggle;
using UiPath.Studio.Contracts.Logs.Services;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Services;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Views;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.ViewModels;
using UiPath.Studio.Plugin.Workflow.QA.Commands;
using UiPath.Studio.Plugin.Workflow.QA.Document;
using UiPath.Studio.Plugin.Workflow.Shared.Document;
using UiPath.Studio.Plugin.Workflow.QA.DataVariation;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Project.Services;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Proxies;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Services;
using UiPath.Studio.Plugin.Workflow.QA.Project.Factory;
using UiPath.Studio.Plugin.Workflow.Shared.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Document;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Execution.Services;
using UiPath.Studio.Plugin.Workflow.QA.NewItemWizard;
using UiPath.Studio.Plugin.Workflow.QA.ActivityCoverage.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.QA.Project;
using UiPath.Studio.Plugin.Workflow.QA.Resources;
using UiPath.Studio.Plugin.Workflow.QA.Services;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Recents;
using UiPath.Studio.Plugin.Workflow.QA.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.ViewModels;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces;
using UiPath.Studio.Contracts.Publish;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Service;

namespace UiPath.Studio.Plugin.Workflow.QA
{
    public static class ServiceRegistry
    {
        /// <summary>
        /// Maps shell-domain types in three tiers. The project factory, model, settings provider
        /// and the "Tests" version service are mapped when the profile is Pro-compatible. The
        /// recent-projects serializer is mapped for every profile. The remaining QA services are
        /// mapped only for a Pro profile.
        /// </summary>
        public static void RegisterShellDomainServices(IServiceLocator serviceLocator, IProfile profile)
        {
            if (ProfileKeys.IsStudioProCompatibile(profile))
            {
                // QAProjectFactory is resolved by RegisterWorkflowFactories under the same
                // Pro-compatible check; if this gate changes, that one must change with it.
                serviceLocator.RegisterType<QAProjectFactory>(RegistrationType.AlwaysNew);
                serviceLocator.RegisterType<QAProjectModel>(RegistrationType.Transient);
                serviceLocator.RegisterType<ProProjectSettingsProvider>(RegistrationType.AlwaysNew);
                // Registered by name, so it is looked up with the key "Tests" rather than by type
                // alone.
                serviceLocator.RegisterNamedType<IProjectVersionService, QAProjectVersionService>("Tests", RegistrationType.AlwaysNew);
            }

            // This sits between the two profile checks, so the serializer is registered for every
            // profile, including ones that are not Pro-compatible.
            serviceLocator.RegisterType<IRecentDocumentSerializer, ProRecentProjectsSerializer>(RegistrationType.AlwaysNew);

            // Everything from here on is Pro-only, and the resolving stages use the same
            // IsStudioPro check before they resolve these types.
            if (!ProfileKeys.IsStudioPro(profile))
                return;
            
            // Both services are resolved in InitializeShellDomainServices and added to the host's
            // toggle and log-style aggregators.
            serviceLocator.RegisterType<QAToggleService>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<QALogStyleService>(RegistrationType.AlwaysNew);

            serviceLocator.RegisterType<IGlobalExceptionHandlerFilterService, GlobalExceptionHandlerTestCaseFilterService>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<TestCaseProjectItemUIService>(RegistrationType.AlwaysNew);

            // TestCaseDocumentTemplateProvider is later resolved by RegisterTemplates, and
            // TestCaseDocumentFactory by RegisterWorkflowFactories.
            serviceLocator.RegisterType<TestCaseDocumentTemplateRepository>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<TestCaseDocumentTemplateProvider>(RegistrationType.AlwaysNew);
              serviceLocator.RegisterType<TestCaseDocumentFactory>(RegistrationType.AlwaysNew);

            serviceLocator.RegisterType<IProjectTemplateFactory, ProTemplateFactory>(RegistrationType.AlwaysNew);
            
            serviceLocator.RegisterType<IImportService, ImportTestCaseService>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<ImportDataVariationViewModel, ImportDataVariationViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<ViewDataVariationViewModel, ViewDataVariationViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<IDataVariationService, DataVariationService>(RegistrationType.AlwaysNew);

            serviceLocator.RegisterType<IExcelService, ExcelService>(RegistrationType.AlwaysNew);

            serviceLocator.RegisterType<ArgumentExecutionCommand, ArgumentExecutionCommand>(RegistrationType.Transient);
            serviceLocator.RegisterType<IInputArgumentsProvider, InputArgumentsProvider>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<ITestCasePublishingStatusService, TestCasePublishingStatusService>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<ITestCaseConverterService, TestCaseConverterService>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<IDataVariationProviderService, DataVariationProviderService>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<ActivityCoverageViewer>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<IActivityCoverageViewModel, ActivityCoverageViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<IActivityCoverageViewService, ActivityCoverageViewService>(RegistrationType.AlwaysNew);
            // A single implementation is registered under two interfaces, IExecutionTrailProxy and
            // IActivityCoverageService.
            serviceLocator.RegisterType<IExecutionTrailProxy, IActivityCoverageService, ActivityCoverageService>(RegistrationType.AlwaysNew);

            serviceLocator.RegisterType<CoveredWorkflowViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<CoveringTestCaseViewModel>(RegistrationType.Transient);

            serviceLocator.RegisterType<IMockingManagementService, MockingManagementService>(RegistrationType.AlwaysNew);
            // MultiSelectUIService is resolved in RegisterTools. NewTestCaseTemplatePrompt is
            // resolved in RegisterTemplates and handed to the dialog service as a prompter.
            serviceLocator.RegisterType<MultiSelectUIService>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<NewTestCaseTemplatePrompt>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<IMultiExecutionManagerService, MultiExecutionManagerService>(RegistrationType.AlwaysNew);
            
            // QAFileSystemProjectItemService, MockingFileSystemEventsHandler and the
            // source-control status listener are resolved in RegisterTools and attached to the
            // project and source-control services.
            serviceLocator.RegisterType<QAFileSystemProjectItemService>(RegistrationType.AlwaysNew);
            // In this shell-domain locator the sync interface maps to ActivityMockingServiceProxy;
            // RegisterWorkflowDomainServices maps the same interface to ActivityMockingService in
            // the workflow domain.
            serviceLocator.RegisterType<IActivityMockingSyncService, ActivityMockingServiceProxy>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<MockingFileSystemEventsHandler>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<IMockingSourceControlStatusListener, MockingSourceControlStatusListener>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<IMockSyncService, MockSyncService>(RegistrationType.AlwaysNew);
            // Resolved in InitializeShellDomainServices and registered with the project service as
            // its IProjectExplorerService.
            serviceLocator.RegisterType<IMockingProjectExplorerService, MockingProjectExplorerService>(RegistrationType.AlwaysNew);
            serviceLocator.RegisterType<IMockingSettingsService, MockingSettingsService>(RegistrationType.AlwaysNew);
        }

        /// <summary>
        /// Attaches the Pro services to the host. It resolves QAToggleService, QALogStyleService
        /// and IMockingProjectExplorerService, so RegisterShellDomainServices must have run first.
        /// </summary>
        public static void InitializeShellDomainServices(IServiceResolver serviceResolver, IProfile profile)
        {
            if (!ProfileKeys.IsStudioPro(profile)) return;
            
            var toggleService = serviceResolver.ResolveType<QAToggleService>();
            var toggleServiceAggregator = serviceResolver.ResolveType<IToggleServiceAggregator>();
            toggleServiceAggregator.Add(toggleService);
            
            var logStyleService = serviceResolver.ResolveType<QALogStyleService>();
            var logStyleServiceAggregator = serviceResolver.ResolveType<ILogStyleServiceAggregator>();
            logStyleServiceAggregator.Add(logStyleService);
            
            var iconService = serviceResolver.ResolveType<IResourceIconsService>();
            // Hands the icon service to ThemeHandler so the plugin's theme resources are
            // registered with it.
            ThemeHandler.RegisterResources(iconService);
            var projectService = serviceResolver.ResolveType<IProjectService>();
            
            var mockingProjectExplorerService = serviceResolver.ResolveType<IMockingProjectExplorerService>();
            // The explicit type argument registers the mocking explorer under
            // IProjectExplorerService rather than under its own interface type.
            projectService.RegisterService<IProjectExplorerService>(mockingProjectExplorerService);
        }

        /// <summary>
        /// Workflow-domain registrations, for a Pro profile only: the editable-activities filter,
        /// the mocking service, the coverage and adorner services, and the mocking command
        /// repository.
        /// </summary>
        public static void RegisterWorkflowDomainServices(IServiceLocator serviceLocator, IProfile profile)
        {
            if (!ProfileKeys.IsStudioPro(profile))
                return;
            
            serviceLocator.RegisterType<IEditableActivitiesFilter, EditableActivitiesFilter>(RegistrationType.AlwaysNew);
            // One ActivityMockingService is registered under both IActivityMockingSyncService and
            // IActivityMockingService; MockingActivitiesCommandsRepository takes both interfaces
            // in its constructor.
            serviceLocator.RegisterType<IActivityMockingSyncService, IActivityMockingService, ActivityMockingService>(RegistrationType.AlwaysNew);
            
            serviceLocator.RegisterType<IDesignerExecutionTrailService, DesignerActivityCoverageService>(RegistrationType.Transient);
            serviceLocator.RegisterType<IDesignerViewAdornerService, DesignerViewAdornerService>(RegistrationType.Transient);
            
            serviceLocator.RegisterType<IDesignerActivitiesCommandsRepository, MockingActivitiesCommandsRepository>(RegistrationType.Transient);
        }

        /// <summary>
        /// Needs TestCaseDocumentTemplateProvider and NewTestCaseTemplatePrompt from
        /// RegisterShellDomainServices, so it must run after that stage.
        /// </summary>
        public static void RegisterTemplates(IServiceResolver serviceResolver, IProfile profile)
        {
            if (!ProfileKeys.IsStudioPro(profile))
                return;
            
            var templateService = serviceResolver.ResolveType<ITemplateService>();
            var testCaseDocumentTemplateProvider = serviceResolver.ResolveType<TestCaseDocumentTemplateProvider>();
            
            // The explicit type argument registers the provider as a source of IDocumentTemplate.
            templateService.RegisterTemplateProvider<IDocumentTemplate>(testCaseDocumentTemplateProvider);
            
            var dialogService = serviceResolver.ResolveType<IDialogService>();
            var newTestCasePrompt = serviceResolver.ResolveType<NewTestCaseTemplatePrompt>();
            
            dialogService.RegisterPrompter(newTestCasePrompt);
        }

        /// <summary>
        /// Mirrors the two gates of RegisterShellDomainServices: the QA project factory is added
        /// for Pro-compatible profiles, and the test case document factory for Pro only.
        /// </summary>
        public static void RegisterWorkflowFactories(IServiceResolver serviceResolver, IProjectService projectService, IDocumentService documentService, IProfile profile)
        {
            if (ProfileKeys.IsStudioProCompatibile(profile))
            {
                var projectFactory = serviceResolver.ResolveType<QAProjectFactory>();
                projectService.RegisterFactory(projectFactory);
            }
            
            if (!ProfileKeys.IsStudioPro(profile))
                return;
            
            var testCaseDocumentFactory = serviceResolver.ResolveType<TestCaseDocumentFactory>();
            documentService.RegisterFactory(testCaseDocumentFactory);
        }

        /// <summary>
        /// For a Pro profile only, maps the Pro project item factories for workflows and libraries,
        /// plus the new test case wizard view model.
        /// </summary>
        public static void RegisterProjectItemFactories(IServiceLocator serviceLocator, IProfile profile)
        {
            if (!ProfileKeys.IsStudioPro(profile))
                return;

            serviceLocator.RegisterType<IWorkflowProjectItemFactory, ProWorkflowProjectItemFactory>(RegistrationType.Transient);
            serviceLocator.RegisterType<ILibraryProjectItemFactory, ProWorkflowLibraryProjectItemFactory>(RegistrationType.Transient);
            serviceLocator.RegisterType<NewTestCaseWizardViewModel>(RegistrationType.Transient);
        }

        /// <summary>
        /// Resolves services from RegisterShellDomainServices and attaches them: the coverage
        /// viewer as a tool window, and the action UI, file-system event and template services on
        /// the project service.
        /// </summary>
        public static void RegisterTools(IServiceResolver serviceResolver, IProjectService projectService, IProfile profile)
        {
            if (!ProfileKeys.IsStudioPro(profile))
                return;

            var toolWindowService = serviceResolver.ResolveType<IToolWindowService>();
            
            var coverageViewer = serviceResolver.ResolveType<ActivityCoverageViewer>();
            toolWindowService.AddToolWindow(coverageViewer);
            
            var testCaseProjectItemUiService = serviceResolver.ResolveType<TestCaseProjectItemUIService>();
            // The single-item and multi-item action UI services are told apart only by the type
            // argument, IProjectItem versus IEnumerable<IProjectItem>.
            projectService.RegisterService<IActionUiService<IProjectItem>>(testCaseProjectItemUiService);
            var multiSelectionUiService = serviceResolver.ResolveType<MultiSelectUIService>();
            projectService.RegisterService<IActionUiService<IEnumerable<IProjectItem>>>(multiSelectionUiService);
            var qaFileSystemProjectItemService = serviceResolver.ResolveType<QAFileSystemProjectItemService>();
            // Both file-system event services are registered under the same
            // IFileSystemEventsService<IProjectItem> type, in this order.
            projectService.RegisterService<IFileSystemEventsService<IProjectItem>>(qaFileSystemProjectItemService);
            var testCaseDesignerProjectItemService = serviceResolver.ResolveType<MockingFileSystemEventsHandler>();
            projectService.RegisterService<IFileSystemEventsService<IProjectItem>>(testCaseDesignerProjectItemService);
            
            var projectTemplateFactory = serviceResolver.ResolveType<IProjectTemplateFactory>();
            // No type argument is given, so the generic parameter is inferred from the variable's
            // static type, IProjectTemplateFactory.
            projectService.RegisterService(projectTemplateFactory);
            
            var sourceControlServiceRepository = serviceResolver.ResolveType<ISourceControlServiceRepository>();
            
            // The repository can resolve to null; in that case the mocking status listener is
            // simply not attached.
            if (sourceControlServiceRepository != null)
            {
                var mockingSourceControlStatusListener = serviceResolver.ResolveType<IMockingSourceControlStatusListener>();
                sourceControlServiceRepository.RegisterStatusListener(mockingSourceControlStatusListener);
            }
        }

        /// <summary>
        /// Has no profile check, so ProDesignerConfiguration is mapped for every profile that
        /// reaches this call.
        /// </summary>
        public static void RegisterDesignerConfiguration(IServiceLocator serviceLocator)
        {
            serviceLocator.RegisterType<IDesignerConfiguration, ProDesignerConfiguration>(RegistrationType.Transient);
        }
    }
}
