using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services;

/// <summary>The workflow designer's own focus and selection, behind the plug-in's contract.</summary>
internal sealed class DesignerSelection : IDesignerSelection
{
    public void Focus(ModelItem modelItem) => modelItem?.Focus();

    public void SelectOnly(EditingContext context, ModelItem modelItem)
    {
        if (context != null && modelItem != null)
        {
            Selection.SelectOnly(context, modelItem);
        }
    }

    public void Toggle(EditingContext context, ModelItem modelItem)
    {
        if (context != null && modelItem != null)
        {
            Selection.Toggle(context, modelItem);
        }
    }

    public void Subscribe(EditingContext context, SubscribeContextCallback<Selection> handler)
    {
        if (context != null && handler != null)
        {
            Selection.Subscribe(context, handler);
        }
    }

    public void Unsubscribe(EditingContext context, SubscribeContextCallback<Selection> handler)
    {
        if (context != null && handler != null)
        {
            Selection.Unsubscribe(context, handler);
        }
    }
}
