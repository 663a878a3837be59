/*
 * Abstraction for getting an object's ModelItem, optionally expanding the model tree.
 */
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;

public interface IModelTreeManager
{
    ModelItem GetModelItem(object instance, bool shouldExpandModelTree);
}
