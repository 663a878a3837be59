/*
 * A proxy for IBusinessProjectProcessInspector that implements the interface by passing each call
 * on through the inherited RemoteExecute. Each method hands RemoteExecute a lambda that calls the
 * same-named method on the instance it supplies, plus the method name from nameof. No method here
 * keeps state or changes its arguments, so what comes back is whatever task RemoteExecute returns.
 */
using System.Threading.Tasks;
using UiPath.Automation.Plugin.Workflow.Satellite.Contracts;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Services;
using UiPath.Studio.Plugin.AutomationGateway.Contracts;
namespace UiPath.Automation.Plugin.Workflow.Satellite
{
    public sealed class BusinessProjectProcessInspectorShellEndpoint : IpcProxyBase<IBusinessProjectProcessInspector>, IBusinessProjectProcessInspector
    {
        /// <summary>
        /// Passes null for the process-observer events, so this proxy gives the base no observer.
        /// </summary>
        public BusinessProjectProcessInspectorShellEndpoint() : base((IProcessObserverEvents)null)
        {
        }
        public Task<InspectionResult> ActivateDecoratorMenuItem(string workflowId, string activityId, int editorIndex, int menuItemIndex)
        {
            // The lambda captures the four arguments and passes them on unchanged. nameof yields
            // the exact string "ActivateDecoratorMenuItem", which stays in step with the method if
            // it is renamed.
            return RemoteExecute(s => s.ActivateDecoratorMenuItem(workflowId, activityId, editorIndex, menuItemIndex), nameof(ActivateDecoratorMenuItem));
        }
        public Task<InspectionResult<ActivityListItemDescription[]>> GetActivityListByCategory(string categoryName)
        {
            return RemoteExecute(s => s.GetActivityListByCategory(categoryName), nameof(GetActivityListByCategory));
        }
        public Task<InspectionResult<ActivityListItemDescription[]>> GetActivityListByTextFilter(string textFilter)
        {
            return RemoteExecute(s => s.GetActivityListByTextFilter(textFilter), nameof(GetActivityListByTextFilter));
        }
        public Task<InspectionResult<CommonScenarioDescription[]>> GetCommonScenarios(string workflowId, string parentId, int index, string projectPath)
        {
            return RemoteExecute(s => s.GetCommonScenarios(workflowId, parentId, index, projectPath), nameof(GetCommonScenarios));
        }
        public Task<InspectionResult<DataManagerDescription>> GetDataManager(string workflowId)
        {
            return RemoteExecute(s => s.GetDataManager(workflowId), nameof(GetDataManager));
        }
        /// <summary>
        /// stripDynamicElements is passed explicitly, so the receiving instance gets the caller's
        /// value (false when omitted) rather than relying on its own default.
        /// </summary>
        public Task<InspectionResult<PopupMenuDescription>> GetEditorPopupMenuDescription(string workflowId, string activityId, int editorIndex, bool stripDynamicElements = false)
        {
            return RemoteExecute(s => s.GetEditorPopupMenuDescription(workflowId, activityId, editorIndex, stripDynamicElements), nameof(GetEditorPopupMenuDescription));
        }
        public Task<InspectionResult<EditorDescription[]>> GetEditorsDescription(string workflowId, string activityId)
        {
            return RemoteExecute(s => s.GetEditorsDescription(workflowId, activityId), nameof(GetEditorsDescription));
        }
        /// <summary>
        /// This lambda takes no parameters and captures nothing, so every call hands RemoteExecute
        /// an equivalent delegate.
        /// </summary>
        public Task<InspectionResult<CategoryDescription[]>> GetToolboxCategories()
        {
            return RemoteExecute(s => s.GetToolboxCategories(), nameof(GetToolboxCategories));
        }
    }
}
