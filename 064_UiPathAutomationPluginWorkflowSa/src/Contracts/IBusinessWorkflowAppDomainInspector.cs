/*
 * Declares the queries that read Studio's designer state for one workflow and activity: editor
 * popup menus, decorator menu activation, editor lists, common scenarios, toolbox categories,
 * activity lists and the data manager. Each call returns an IInspectionResult wrapper instead of a
 * raw value, and the interface is IDisposable.
 */
using System;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;

namespace UiPath.Automation.Plugin.Workflow.Satellite.Contracts
{
    /// <summary>
    /// Defines operations retrieving information from the current studio application domain
    /// </summary>
    public interface IBusinessWorkflowAppDomainInspector : IDisposable
    {
        /// <summary>
        /// When stripDynamicElements is true, dynamic elements are left out of the returned menu
        /// description; by default they are kept.
        /// </summary>
        IInspectionResult<PopupMenuDescription> GetEditorPopupMenuDescription(string workflowId, string activityId, int editorIndex, bool stripDynamicElements = false);

        /// <summary>
        /// Returns a result without payload, reporting only the outcome of activating the decorator
        /// menu item at menuItemIndex in the editor at editorIndex.
        /// </summary>
        IInspectionResult ActivateDecoratorMenuItem(string workflowId, string activityId, int editorIndex, int menuItemIndex);

        IInspectionResult<EditorDescription[]> GetEditorsDescription(string workflowId, string activityId);

        IInspectionResult<CommonScenarioDescription[]> GetCommonScenarios(string workflowId, string parentId, int index, string projectPath);

        IInspectionResult<CategoryDescription[]> GetToolboxCategories();

        IInspectionResult<ActivityListItemDescription[]> GetActivityListByCategory(string categoryName);

        IInspectionResult<ActivityListItemDescription[]> GetActivityListByTextFilter(string textFilter);

        IInspectionResult<DataManagerDescription> GetDataManager(string workflowId);
    }
}
