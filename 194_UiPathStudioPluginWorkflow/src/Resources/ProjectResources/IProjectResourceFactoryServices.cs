/*
 * Registers services for a whole set of project resource action factories in one call, taking them
 * as a sequence.
 */
using System.Activities.Presentation;
using System.Collections.Generic;
using System.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessPreviewExpressionTextView;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources
{
    public interface IProjectResourceFactoryServices
    {
        void RegisterServices(IEnumerable<ProjectResourceActionFactory> factories);
    }
}
