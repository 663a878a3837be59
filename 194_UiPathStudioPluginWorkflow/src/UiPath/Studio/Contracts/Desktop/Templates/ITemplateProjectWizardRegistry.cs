using UiPath.Studio.Plugin.Workflow.Shared.NewItemWizard.TemplateProject;

namespace UiPath.Studio.Contracts.Desktop.Templates
{
    /// <summary>
    /// Where the shell finds the template-project wizard: the plug-in sets it when the profile allows
    /// user templates; until then it is null.
    /// </summary>
    public interface ITemplateProjectWizardRegistry
    {
        ITemplateProjectWizard TemplateProjectWizard { get; }

        void SetTemplateProjectWizard(ITemplateProjectWizard templateProjectWizard);
    }

    internal sealed class TemplateProjectWizardRegistry : ITemplateProjectWizardRegistry
    {
        public ITemplateProjectWizard TemplateProjectWizard { get; private set; }

        public void SetTemplateProjectWizard(ITemplateProjectWizard templateProjectWizard) => TemplateProjectWizard = templateProjectWizard;
    }
}
