/*
 * Sets up the run-project tutorial steps in two parts. Register adds each step class and two
 * behaviors to the service locator as transient types. Initialize maps a string step ID to a
 * factory for each step, resolved through the service resolver. Every factory type in Initialize
 * matches a type that Register adds, so the resolver can build them.
 */
using System;
using UiPath.Studio.Contracts;
using UiPath.Studio.Tutorial.Shared.Services;
using UiPath.Studio.Shell.Tutorial.RunProject;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal static class RunProjectStepRegistry
    {
        /// <summary>
        /// Steps are registered as Func factories instead of instances, so the tutorial service can
        /// create a step when it needs one. The keys match the IDs the steps pass to their base
        /// class; SelectPublishTargetStep, for example, passes "SelectPublishTarget".
        /// </summary>
        public static void Initialize(ITutorialService TutorialService, IServiceResolver serviceResolver)
        {
            TutorialService.RegisterStep("HighlightBrowserScope", serviceResolver.ResolveType<Func<HighlightBrowserScopeStep>>());
            TutorialService.RegisterStep("HighlightInsertUserData", serviceResolver.ResolveType<Func<HighlightUserInputDataStep>>());
            TutorialService.RegisterStep("HighlightClick", serviceResolver.ResolveType<Func<HighlightClickStep>>());
            TutorialService.RegisterStep("HighlightGetText", serviceResolver.ResolveType<Func<HighlightGetTextStep>>());
            TutorialService.RegisterStep("GetTextProperties", serviceResolver.ResolveType<Func<GetTextPropertiesStep>>());
            // The key and the type name differ here: DisplayResult is served by
            // HighlightMessageBox.
            TutorialService.RegisterStep("DisplayResult", serviceResolver.ResolveType<Func<HighlightMessageBox>>());
            TutorialService.RegisterStep("OpenPublish", serviceResolver.ResolveType<Func<OpenPublishStep>>());
            TutorialService.RegisterStep("EditPackageInfo", serviceResolver.ResolveType<Func<EditPublishPackageInfoStep>>());
            TutorialService.RegisterStep("SelectPublishTarget", serviceResolver.ResolveType<Func<SelectPublishTargetStep>>());
            TutorialService.RegisterStep("PressPublish", serviceResolver.ResolveType<Func<PressPublishStep>>());
            TutorialService.RegisterStep("PublishComplete", serviceResolver.ResolveType<Func<PublishCompleteStep>>());
        }

        /// <summary>
        /// With transient registration, each resolve yields a new instance, so a step built by a
        /// factory carries no state over from an earlier run.
        /// </summary>
        public static void Register(IServiceLocator serviceLocator)
        {
            // PublishEventsBehavior has no key in Initialize because it is not a step. It is
            // registered so that steps taking it in their constructor, such as
            // SelectPublishTargetStep, can be built. Each of those steps gets its own instance.
            serviceLocator.RegisterType<PublishEventsBehavior>(RegistrationType.Transient);

            serviceLocator.RegisterType<HighlightBrowserScopeStep>(RegistrationType.Transient);
            serviceLocator.RegisterType<HighlightUserInputDataStep>(RegistrationType.Transient);
            serviceLocator.RegisterType<HighlightClickStep>(RegistrationType.Transient);
            serviceLocator.RegisterType<HighlightGetTextStep>(RegistrationType.Transient);
            // HighlightActivityBehavior is registered in the same way, as a dependency and not as
            // a keyed step.
            serviceLocator.RegisterType<HighlightActivityBehavior>(RegistrationType.Transient);
            serviceLocator.RegisterType<GetTextPropertiesStep>(RegistrationType.Transient);
            serviceLocator.RegisterType<HighlightMessageBox>(RegistrationType.Transient);
            serviceLocator.RegisterType<OpenPublishStep>(RegistrationType.Transient);
            serviceLocator.RegisterType<EditPublishPackageInfoStep>(RegistrationType.Transient);
            serviceLocator.RegisterType<SelectPublishTargetStep>(RegistrationType.Transient);
            serviceLocator.RegisterType<PressPublishStep>(RegistrationType.Transient);
            serviceLocator.RegisterType<PublishCompleteStep>(RegistrationType.Transient);
        }
    }
}
