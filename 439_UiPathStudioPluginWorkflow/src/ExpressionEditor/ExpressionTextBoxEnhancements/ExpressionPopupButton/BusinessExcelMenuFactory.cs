/*
 * Declares a sealed Excel menu factory that adds nothing to its base class, so all of its menu
 * behavior is inherited.
 */
using System.Activities.Expressions;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public sealed class BusinessExcelMenuFactory : ExcelMenuFactory
    {
        /// <summary>
        /// Passes all five dependencies unchanged and in the same order to the base constructor,
        /// and keeps no state of its own.
        /// </summary>
        public BusinessExcelMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context, IWorkbookApplicationService workbookApplicationService) : base(factoryServices, editor, callbacks, context, workbookApplicationService)
        {
        }
    }
}
