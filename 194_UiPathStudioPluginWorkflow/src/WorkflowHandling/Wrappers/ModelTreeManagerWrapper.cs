/*
 * Adapts the designer's ModelTreeManager to IModelTreeManager by forwarding GetModelItem with its
 * arguments unchanged, so callers can depend on the interface rather than on the concrete manager.
 */
using System.Diagnostics.CodeAnalysis;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Wrappers;

[ExcludeFromCodeCoverage]
public sealed class ModelTreeManagerWrapper : IModelTreeManager
{
    /// <summary>
    /// Stored as given; the constructor performs no null check.
    /// </summary>
    private readonly ModelTreeManager _modelTreeManager;

    public ModelTreeManagerWrapper(ModelTreeManager modelTreeManager)
    {
        _modelTreeManager = modelTreeManager;
    }
    
    public ModelItem GetModelItem(object instance, bool shouldExpandModelTree)
    {
        return _modelTreeManager.GetModelItem(instance, shouldExpandModelTree);
    }
}
