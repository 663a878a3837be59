using UiPath.Studio.Plugin.Workflow.FindReferences.Models;

namespace UiPath.Studio.Plugin.Workflow.FindReferences.Interfaces
{
    /// <summary>
    /// IsAvailable tells callers whether the find requests below can be served.
    /// </summary>
    public interface IFindReferencesServiceProxy
    {
        bool IsAvailable { get; }

        void FindActivityReferences(ActivityModel model);

        /// <summary>
        /// Handles requests to find variable references.
        /// </summary>
        void FindVariableReferences(SearchableVariableModel model);

        /// <summary>
        /// Handles requests to find argument references.
        /// </summary>
        void FindArgumentReferences(SearchableArgumentModel model);
    }
}
