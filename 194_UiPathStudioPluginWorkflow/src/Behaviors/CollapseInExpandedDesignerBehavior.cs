/*
 * Variant that always collapses when the expanded designer is shown; otherwise it collapses only
 * in the slim view with the button visible. It never returns null.
 */
using System.Diagnostics.CodeAnalysis;
using System.Activities.Presentation;
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.Behaviors;

[ExcludeFromCodeCoverage]
public sealed class CollapseInExpandedDesignerBehavior : CollapseInCollapsedDesignerBehavior
{
    protected override bool? ShouldCollapse(WorkflowViewElement workflowViewElement)
    {
        if(ShowExpandedDesigner)
        {
            return true;
        }

        return _isCollapsedViewSlim && ExpandCollapseButtonVisibility == Visibility.Visible;
    }
}
