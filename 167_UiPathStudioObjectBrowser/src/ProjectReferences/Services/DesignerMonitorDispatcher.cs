/*
 * Registers two designer behavior factories when constructed, then relays between the designer and
 * the object browser. The IsMonitoringEnabled flag is read by the model-change behavior to decide
 * whether to react at all. Project-object refreshes are raised through a local event.
 * Reference-refresh requests are forwarded to a proxy that attaches itself later through Connect;
 * until then, forwarding is dropped by the null-conditional call.
 */
using UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using System;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services
{
    public class DesignerMonitorDispatcher : MarshalByRefServiceBase, IDesignerMonitorDispatcher, IDuplexService<IDesignerMonitorDispatcherProxy>
    {
        private IDesignerMonitorDispatcherProxy _proxy;

        public DesignerMonitorDispatcher(
            IDesignerConfigurationBehaviorRepository behaviorRepository,
            Func<IObjectBrowserDesignerMonitorService> designerMonitorFactory,
            Func<ObjectEndDragBehavior> objectDropBehavior)
        {
            // Model-change monitoring and object drops are supplied as factories, so the
            // repository creates the behavior instances when it needs them.
            behaviorRepository.RegisterBehaviorFactory(
                "Post_ModelService_ModelChanged_Behaviors",
                designerMonitorFactory);
            behaviorRepository.RegisterBehaviorFactory("WorkflowDesigner_DropBehaviors", objectDropBehavior);
        }

        public bool IsMonitoringEnabled { get; private set; }

        public event Action<string> RefreshProjectObjectsChanged;

        public void Connect(IDesignerMonitorDispatcherProxy proxy)
        {
            _proxy = proxy;
        }

        public void EnableMonitor(bool enable)
        {
            IsMonitoringEnabled = enable;
        }

        public void NotifyRefreshProjectObjectsChanged(string designerId)
        {
            RefreshProjectObjectsChanged?.Invoke(designerId);
        }

        public void NotifyRefreshProjectReferencesRequired(string workflowPath)
        {
            // Null-conditional: before Connect has run, the request is silently lost rather than
            // throwing.
            _proxy?.NotifyRefreshProjectReferencesRequired(workflowPath);
        }
    }
}
