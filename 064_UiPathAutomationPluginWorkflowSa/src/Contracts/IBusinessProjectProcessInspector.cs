/*
 * Contract for workflow-level queries on a business project: decorator menus, editors, common
 * scenarios, toolbox categories and activities, and the data manager. Each call is asynchronous
 * and wraps its payload in an InspectionResult.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Contracts
{
    using System.Threading.Tasks;
    using UiPath.Automation.Plugin.Workflow.Satellite.Models;
    using UiPath.Studio.Plugin.AutomationGateway.Contracts;

    public interface IBusinessProjectProcessInspector
    {
        /// <summary>
        /// Leaving stripDynamicElements false is the same as omitting it.
        /// </summary>
        Task<InspectionResult<PopupMenuDescription>> GetEditorPopupMenuDescription(
            string workflowId,
            string activityId,
            int editorIndex,
            bool stripDynamicElements = false);

        /// <summary>
        /// The returned InspectionResult carries no payload, so only the outcome of the activation
        /// comes back.
        /// </summary>
        Task<InspectionResult> ActivateDecoratorMenuItem(
            string workflowId,
            string activityId,
            int editorIndex,
            int menuItemIndex);

        Task<InspectionResult<EditorDescription[]>> GetEditorsDescription(
            string workflowId,
            string activityId);

        /// <summary>
        /// projectPath has no matching segment in GetCommonScenariosUri.
        /// </summary>
        Task<InspectionResult<CommonScenarioDescription[]>> GetCommonScenarios(
            string workflowId,
            string parentId,
            int index,
            string projectPath);

        Task<InspectionResult<CategoryDescription[]>> GetToolboxCategories();

        Task<InspectionResult<ActivityListItemDescription[]>> GetActivityListByCategory(string categoryName);

        Task<InspectionResult<ActivityListItemDescription[]>> GetActivityListByTextFilter(string textFilter);

        Task<InspectionResult<DataManagerDescription>> GetDataManager(string workflowId);
    }
}
