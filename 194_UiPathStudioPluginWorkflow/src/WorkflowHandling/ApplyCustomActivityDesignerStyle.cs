/*
 * Restyles designers as the workflow view creates them. Flow decision and flow switch designers
 * get the application's flow-node highlight style outright. Every other ActivityDesigner gets a
 * style built from its current one and a legacy or cross-platform style, chosen by the project's
 * target framework. State and transition designers also get the application's link-button style in
 * place of their own. Any exception is traced, and the view keeps whatever styling was applied
 * before it.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System.Windows;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

internal sealed class ApplyCustomActivityDesignerStyle : WorkflowViewService_ViewCreatedBehavior
{
    private const string LegacyActivityDesignerStyle = "LegacyActivityDesignerStyle";
    private readonly string CustomFlowNodeDesignerStyle = "CustomFlowNodeDesignerWithHighlightStyle";
    private const string CrossPlatformActivityDesignerStyle = "CrossPlatformActivityDesignerStyle";
    private const string LinkButtonStyleKey = "LinkButtonStyle";

    public override void Execute(IDesignerOwner designerOwner, ViewCreatedEventArgs contextObject)
    {
        try
        {
            var viewType = contextObject.View?.GetType()?.ToString();
            // Designers are matched by their full type name as a string, so their types are never
            // referenced directly.
            if (viewType == "System.Activities.Core.Presentation.FlowDecisionDesigner" || viewType == "System.Activities.Core.Presentation.FlowSwitchDesigner")
            {
                var flowNodeStyle = Application.Current.TryFindResource(CustomFlowNodeDesignerStyle) as Style;
                if (flowNodeStyle != null)
                {
                    contextObject.View.Style = flowNodeStyle;
                }
                // Flow nodes stop here whether or not the style was found.
                return;
            }

            if (contextObject.View is not ActivityDesigner activityDesigner)
            {
                return;
            }

            var targetFramework = designerOwner.GetService<IProjectWrapper>()?.GetTargetFramework();
            // Only the Portable target picks the cross-platform style. Any other value, or a
            // missing project service, picks the legacy one.
            var styleKey = targetFramework == TargetFramework.Portable ? CrossPlatformActivityDesignerStyle : LegacyActivityDesignerStyle;
            if (activityDesigner.TryFindResource(styleKey) is Style style)
            {
                // The designer's current style is passed into StyleHelper.BaseStyleOn together
                // with the found style, and the result replaces it.
                activityDesigner.Style = StyleHelper.BaseStyleOn(activityDesigner.Style, style, typeof(ActivityDesigner));
            }

            viewType = activityDesigner.GetType()?.ToString();
            if (viewType == "System.Activities.Core.Presentation.TransitionDesigner" || viewType == "System.Activities.Core.Presentation.StateDesigner")
            {
                ReplaceDefaultLinkButtonStyle(activityDesigner);
            }
        }
        catch (Exception exc)
        {
            exc.Trace("Unable to set custom activity designer style");
        }
    }

    private void ReplaceDefaultLinkButtonStyle(ActivityDesigner activityDesigner)
    {
        try
        {
            // Only the first merged dictionary that holds the key loses it. The application-level
            // style is then added to the designer's own resources; if that style isn't found, the
            // key simply stays removed.
            var dictToRemove = activityDesigner.Resources.MergedDictionaries.FirstOrDefault(dict => dict.Contains(LinkButtonStyleKey));
            dictToRemove?.Remove(LinkButtonStyleKey);
            if (Application.Current.TryFindResource(LinkButtonStyleKey) is Style linkButtonStyle)
            {
                activityDesigner.Resources.Add(LinkButtonStyleKey, linkButtonStyle);
            }
        }
        catch (Exception e)
        {
            // Failures are traced, and the caller's styling work is unaffected.
            System.Diagnostics.Trace.TraceError(e.ToString());
        }
    }
}
