/*
 * Performs actions on project resources in a workflow designer: it runs a named action through a
 * ProjectResourceActionFactory against a resource model item, and it deletes expression or
 * activity resources. Each call names the workflow by id and passes the ModelItem it acts on.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Debug;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.DataManager.ViewModels;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.DateTimeEditor;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Resources.ProjectResources
{
    public interface IBusinessResourceActionService
    {
        void ExecuteProjectResourceAction(string action, ProjectResourceActionFactory actionFactory, string workflowId, ModelItem resourceModelItem);
        void DeleteExpressionResource(string workflowId, ModelItem variableModelItem);
        void DeleteActivityResource(string workflowId, ModelItem variableModelItem);
    }
}
