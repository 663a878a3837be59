/*
 * Handles capabilities for designer activities in a scope. It is set up from a workflow items
 * presenter, loads capabilities for model items asynchronously, and handles the removal of model
 * items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;

namespace UiPath.IntelligentOCR.Activities.Common
{
    internal interface IScopeCapabilitiesService
    {
        Task InitCapabilitiesAsync(IEnumerable<ModelItem> modelItems);
        void RemoveActivities(IEnumerable<ModelItem> modelItems);
        void Init(WorkflowItemsPresenter workflowItemsPresenter);
    }
}
