/*
 * Reacts to workflow model changes in a designer and decides whether the object browser must
 * refresh. It stops early when monitoring is off, when the change type is None, or when the
 * changed item has no enclosing activity. Otherwise it checks that enclosing activity for object
 * references. For change types other than PropertyChanged, it also searches the activities inside
 * the changed item. A positive result sends two notifications through the dispatcher, one keyed by
 * the file path and one by the designer's unique id.
 */
using System.Linq;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services
{
    public class DesignerMonitorService : ModelService_ModelChangedBehavior, IObjectBrowserDesignerMonitorService
    {
        private readonly IDesignerMonitorDispatcher _monitorDispatcher;
        private readonly IObjectBrowserWorkflowService _objectBrowserWorkflowService;

        public DesignerMonitorService(IDesignerMonitorDispatcher monitorDispatcher, IObjectBrowserWorkflowService objectBrowserWorkflowService)
        {
            _monitorDispatcher = monitorDispatcher;
            _objectBrowserWorkflowService = objectBrowserWorkflowService;
        }

        public override void Execute(IDesignerOwner designerOwner,
            ModelChangedEventArgs contextObject)
        {
            if (!_monitorDispatcher.IsMonitoringEnabled)
                return;

            var modelChangeType = contextObject.ModelChangeInfo.ModelChangeType;
            if (modelChangeType == ModelChangeType.None)
                return;

            ModelItem changeValue = contextObject.ModelChangeInfo.Value;
            // A null changed value is treated like an item without a parent activity, and the
            // change is ignored.
            Activity parentActivity = changeValue?.FindParentActivity();
            if (parentActivity == null)
                return;

            bool refreshRequired = _objectBrowserWorkflowService.HasObjectReferences(parentActivity);
            // For PropertyChanged only the enclosing activity counts; other change types also
            // search the changed item's subtree for activities, and Any stops at the first one
            // that has object references.
            if (!refreshRequired && modelChangeType != ModelChangeType.PropertyChanged)
            {
                refreshRequired = designerOwner.GetService<IModelService>()
                    .Find(changeValue, typeof(Activity))
                    .Any(mi => _objectBrowserWorkflowService.HasObjectReferences(mi.GetCurrentValue() as Activity)
                    );
            }
            if (refreshRequired)
            {
                // The path-keyed notification goes to the connected proxy, if any; the id-keyed
                // one raises the dispatcher's local RefreshProjectObjectsChanged event.
                _monitorDispatcher.NotifyRefreshProjectReferencesRequired(designerOwner.FilePath);
                _monitorDispatcher.NotifyRefreshProjectObjectsChanged(designerOwner.UniqueId);
            }
        }
    }
}
