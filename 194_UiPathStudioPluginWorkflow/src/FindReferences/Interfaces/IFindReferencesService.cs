using UiPath.Studio.Plugin.Workflow.FindReferences.Models;

namespace UiPath.Studio.Plugin.Workflow.FindReferences.Interfaces
{
    /// <summary>
    /// The designer's side of the reference searches: it hands each request to the studio's proxy.
    /// </summary>
    public interface IFindReferencesService
    {
        bool IsAvailable { get; }

        void FindActivityReferences(ActivityModel model);

        void FindVariableReferences(SearchableVariableModel model);

        void FindArgumentReferences(SearchableArgumentModel model);
    }
}
