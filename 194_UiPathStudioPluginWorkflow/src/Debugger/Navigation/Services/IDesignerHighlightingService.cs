using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services
{
    /// <summary>
    /// The designer service that brings an activity, a variable or an activity's property into
    /// view and highlights it.
    /// </summary>
    public interface IDesignerHighlightingService
    {
        void HighlightActivity(ActivityHighlight highlight);

        void HighlightVariable(ModelItem variable);

        void HighlightProperty(ModelItem activity, string propertyPath);
    }
}
