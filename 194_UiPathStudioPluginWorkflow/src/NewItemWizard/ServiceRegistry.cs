/*
 * Wires the new-item and template-project wizards into the shell's service container.
 * RegisterShellServices registers the view models, prompts and wizard setup types.
 * InitializeShellServices later connects the template-project wizard to its registry. Both depend
 * on HasTemplateProject, so a profile without user templates gets neither the wizard view model
 * nor the wizard hookup. InitializeShellServices resolves types that RegisterShellServices
 * registers, so it has to run after it.
 */
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.Templates;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.NewItemWizard.TemplateProject;
using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;

namespace UiPath.Studio.Plugin.Workflow.NewItemWizard
{
    public static class ServiceRegistry
    {
        public static void InitializeShellServices(IServiceResolver serviceResolver, IProfile profile)
        {
            // Without template projects, ITemplateProjectWizard may not be registered at all, so
            // resolving it is skipped rather than attempted.
            if (HasTemplateProject(profile))
            {
                var wizardRegistry = serviceResolver.ResolveType<ITemplateProjectWizardRegistry>();
                var templateProjectWizard = serviceResolver.ResolveType<ITemplateProjectWizard>();
                wizardRegistry.SetTemplateProjectWizard(templateProjectWizard);
            }
        }

        public static void RegisterShellServices(IServiceLocator serviceLocator, IProfile profile)
        {
            // The wizard view models are transient, so each resolve yields a fresh dialog state.
            // The prompts and setup helpers are singletons that the whole shell shares.
            serviceLocator.RegisterType<NewItemWizardViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<TemplatePrompt>(RegistrationType.Singleton);
            serviceLocator.RegisterType<CustomProjectTemplatePrompt>(RegistrationType.Singleton);
            serviceLocator.RegisterType<NewBusinessProjectViewModel>(RegistrationType.Transient);
            serviceLocator.RegisterType<BusinessProjectTemplatePrompt>(RegistrationType.Singleton);
            serviceLocator.RegisterType<INewProjectWizardSetup, NewProjectWizardSetup>(RegistrationType.Singleton);
            serviceLocator.RegisterType<ITemplateProjectWizardRegistry, TemplateProjectWizardRegistry>(RegistrationType.Singleton);

            var hasTemplateProject = HasTemplateProject(profile);

            if (hasTemplateProject)
                serviceLocator.RegisterType<TemplateProjectWizardViewModel>(RegistrationType.Transient);

            // The single TemplateProjectWizard registration backs both ITemplateProjectWizard and
            // ITemplateProjectRepository, with hasTemplateProject as its condition.
            serviceLocator.RegisterOptionalType<ITemplateProjectWizard, ITemplateProjectRepository, TemplateProjectWizard>(
                hasTemplateProject, RegistrationType.Singleton);
        }

        /// <summary>
        /// True only when the profile's "AllowUserTemplates" flag is set and the profile key is not
        /// "Console". For example, a "Console" profile with the flag set still gets false.
        /// </summary>
        private static bool HasTemplateProject(IProfile profile)
        {
            return profile.GetFlag("AllowUserTemplates") && profile.ProfileKey != "Console";
        }
    }
}
