/*
 * Registers and initializes the workflow tutorial services, but only when the profile reports the
 * tutorial feature; otherwise every entry point returns without doing anything. The project scope
 * gets the tutorial and tutorial view services, the shell scope gets the tutorial proxy and the
 * run-project step registrations, and Initialize hands the resolved ITutorialService to the
 * run-project step registry.
 */
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Tutorial.RunProject;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Tutorial.Shared;
using UiPath.Studio.Tutorial.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Tutorial
{
    internal static class WorkflowTutorialServiceRegistry
    {
        public static void Initialize(IServiceResolver serviceResolver, IProfile profile)
        {
            if (!FeatureCheck.HasTutorial(profile)) return;
            // The ITutorialService is resolved here, not passed in, so it must already be
            // registered in the resolver when Initialize runs.
            RunProjectStepRegistry.Initialize(serviceResolver.ResolveType<ITutorialService>(), serviceResolver);
        }

        public static void RegisterProjectServices(IServiceLocator serviceLocator, IProfile profile)
        {
            if (!FeatureCheck.HasTutorial(profile)) return;
            serviceLocator.RegisterType<IWorkflowTutorialService, WorkflowTutorialService>();
            serviceLocator.RegisterType<IWorkflowTutorialViewService, WorkflowTutorialViewService>();
        }

        public static void RegisterShellServices(IServiceLocator serviceLocator, IProfile profile)
        {
            if (!FeatureCheck.HasTutorial(profile)) return;
            serviceLocator.RegisterType<IWorkflowTutorialServiceProxy, WorkflowTutorialServiceProxy>();
            RunProjectStepRegistry.Register(serviceLocator);
        }
    }
}
