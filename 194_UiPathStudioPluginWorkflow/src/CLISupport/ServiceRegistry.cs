/*
 * Configures the command-line host's service container and, for the console profile only, adds its
 * template providers. RegisterServices binds the project loader, utilities, URL service, analyzer
 * services and governance services as singletons. It then hands on to
 * WorkflowAnalyzer.ServiceRegistry for further project services and registers five named
 * WorkflowPublishSettingsService singletons, one per project kind. InitializeInShellDomain works
 * against an already built resolver: it resolves ITemplateService and both template providers and
 * links them, so those types must be resolvable by then.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.App.Services;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CommandLine.Services;

namespace UiPath.Studio.Plugin.Workflow.CLISupport
{
    public static class ServiceRegistry
    {
        public static void RegisterServices(IServiceLocator serviceLocator, IProfile profile)
        {
            // A singleton, so every consumer shares the one CurrentProject that LoadProject sets
            // and UnloadProjectAndAppDomain clears.
            serviceLocator.RegisterType<IProjectLoaderService, CLIProjectLoaderService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IUtilitiesInWorkflowAppDomain, UtilitiesInWorkflowAppDomain>(RegistrationType.Singleton);
            serviceLocator.RegisterType<IUrlService, UiPath.Studio.App.URL.DevelopmentUrlService>(RegistrationType.Singleton);
            serviceLocator.RegisterType<UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI.Services.ICommandLineAnalyzerGovernanceService, UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI.Services.CommandLineAnalyzerGovernanceService>(UiPath.Studio.Contracts.RegistrationType.Singleton);
            serviceLocator.RegisterType<UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI.Interfaces.ICommandLineAnalyzeProject, UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI.Services.CommandLineProjectAnalyzerService>(UiPath.Studio.Contracts.RegistrationType.Singleton);
            serviceLocator.RegisterType<UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI.Interfaces.ICommandLineAnalyzeWorkflow, UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CLI.Services.CommandLineWorkflowAnalyzerService>(UiPath.Studio.Contracts.RegistrationType.Singleton);
            // In this host, IWorkflowGovernanceService is bound to the command-line governance
            // implementation instead of another one.
            serviceLocator.RegisterType<IWorkflowGovernanceService, UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer.CommandLine.Services.CommandLineWorkflowGovernanceService>(UiPath.Studio.Contracts.RegistrationType.Singleton);
            // The analyzer's own registry adds its project services to the same locator and
            // receives the same profile. It is called after the bindings above and before the
            // named publish settings below.
            WorkflowAnalyzer.ServiceRegistry.RegisterProjectServices(serviceLocator, profile);

            ///Library part
            serviceLocator.RegisterNamedTypeWithParameters<UiPath.Studio.ProjectPackager.Publish.Services.IProjectPublishSettingsService,
                UiPath.Studio.Plugin.Workflow.Services.WorkflowPublishSettingsService,
                UiPath.Studio.ProjectPackager.Publish.Services.IPublishSettingsService, IProjectVersionService>("Library",
                "Library", "Library", RegistrationType.Singleton);

            ///Objects part
            serviceLocator.RegisterNamedTypeWithParameters<UiPath.Studio.ProjectPackager.Publish.Services.IProjectPublishSettingsService,
                UiPath.Studio.Plugin.Workflow.Services.WorkflowPublishSettingsService,
                UiPath.Studio.ProjectPackager.Publish.Services.IPublishSettingsService, IProjectVersionService>("Objects",
                "Objects", "Objects", RegistrationType.Singleton);

            // Like the Library and Objects registrations above, this binds
            // IProjectPublishSettingsService to WorkflowPublishSettingsService under a kind name.
            // The same string is passed for every string argument of the call, and only that
            // string differs across the five calls.
            serviceLocator.RegisterNamedTypeWithParameters<UiPath.Studio.ProjectPackager.Publish.Services.IProjectPublishSettingsService,
                UiPath.Studio.Plugin.Workflow.Services.WorkflowPublishSettingsService,
                UiPath.Studio.ProjectPackager.Publish.Services.IPublishSettingsService, IProjectVersionService>("Template",
                "Template", "Template", RegistrationType.Singleton);

            // The named registration for the "Process" kind, with the same pattern and singleton
            // lifetime.
            serviceLocator.RegisterNamedTypeWithParameters<UiPath.Studio.ProjectPackager.Publish.Services.IProjectPublishSettingsService,
                UiPath.Studio.Plugin.Workflow.Services.WorkflowPublishSettingsService,
                UiPath.Studio.ProjectPackager.Publish.Services.IPublishSettingsService, IProjectVersionService>("Process",
                "Process", "Process", RegistrationType.Singleton);

            // The named registration for the "Tests" kind, which is the last of the five named
            // publish settings services.
            serviceLocator.RegisterNamedTypeWithParameters<UiPath.Studio.ProjectPackager.Publish.Services.IProjectPublishSettingsService,
                                UiPath.Studio.Plugin.Workflow.Services.WorkflowPublishSettingsService,
                                UiPath.Studio.ProjectPackager.Publish.Services.IPublishSettingsService, IProjectVersionService>("Tests",
                                "Tests", "Tests", RegistrationType.Singleton);
        }

        /// <summary>
        /// Runs against a resolver after registration, unlike RegisterServices, which fills the
        /// locator.
        /// </summary>
        public static void InitializeInShellDomain(IServiceResolver serviceResolver, IProfile profile)
        {
            // This is an ordinal, case-sensitive comparison, so only a profile key of exactly
            // "Console" gets template providers, and any other key gets none.
            if (profile.ProfileKey.Equals("Console"))
            {
                RegisterTemplateProviders(serviceResolver);
            }
        }

        private static void RegisterTemplateProviders(IServiceResolver serviceResolver)
        {
            // Despite its name, this variable holds the template service, and the providers are
            // added to it rather than to the container.
            var serviceLocator = serviceResolver.ResolveType<ITemplateService>();

            var projectTemplateProvider = serviceResolver.ResolveType<ProjectTemplateProvider>();
            var documentTemplateProvider = serviceResolver.ResolveType<DocumentTemplateProvider>();

            // Project templates and document templates get separate providers, each registered
            // under its own template interface type.
            serviceLocator.RegisterTemplateProvider<IProjectTemplate>(projectTemplateProvider);
            serviceLocator.RegisterTemplateProvider<IDocumentTemplate>(documentTemplateProvider);
        }
    }
}
