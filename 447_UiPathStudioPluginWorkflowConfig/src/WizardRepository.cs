using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The wizards that the project's activity packages bring (the host loads it with the other service loaders).</summary>
    public interface IWizardRepository : IActivitiesServiceLoader
    {
    }

    /// <summary>
    /// No wizard contract is declared in this version's sources, so the packages' assemblies offer no wizard to load.
    /// </summary>
    public class WizardRepository : IWizardRepository
    {
        public void Load(IAssemblyContainer assemblyContainer)
        {
        }
    }
}
