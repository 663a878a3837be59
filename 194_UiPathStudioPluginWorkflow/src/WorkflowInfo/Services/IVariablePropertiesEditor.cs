/*
 * Contract for an editor that accepts a source of items and edits a given model item.
 */
using System.Activities.Presentation.Model;
using System.Collections;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.Services
{
    public interface IVariablePropertiesEditor
    {
        void SetItemsSource(IEnumerable itemsSource);

        void Edit(ModelItem modelItem);
    }
}
