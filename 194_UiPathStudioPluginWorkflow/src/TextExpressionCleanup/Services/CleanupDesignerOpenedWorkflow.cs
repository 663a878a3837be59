/*
 * Runs the shared cleanup on a workflow that is open in the designer. The builder comes from the
 * designer's model service, not from the file. Saving goes through the designer, and namespace
 * removal is also applied to the designer's imports controller on the dispatcher.
 */
using System.Activities;
using System.Collections.Generic;
using Microsoft.VisualBasic.Activities;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Workflow.Operations;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services
{
    class CleanupDesignerOpenedWorkflow : CleanupWorkflow, ICleanupDesignerOpenedWorkflow
    {
        private readonly IWorkflowDesigner _workflowDesigner;
        private readonly DesignerWrapper _designerWrapper;
        private readonly IDispatcherService _dispatcherService;

        public CleanupDesignerOpenedWorkflow(
            IWorkflowDesigner workflowDesigner,
            IDispatcherService dispatcherService,
            IWorkflowReferencesAnalyzer workflowReferencesAnalyzer,
            IProjectReferencedAssembliesResolver _projectReferencedAssembliesResolver,
            IDataBaseAdapter databaseQueryService)
            : base(workflowReferencesAnalyzer, _projectReferencedAssembliesResolver, databaseQueryService)
        {
            _workflowDesigner = workflowDesigner;
            // Casts the injected designer to DesignerWrapper, so any other IWorkflowDesigner
            // implementation throws InvalidCastException when this object is built.
            _designerWrapper = (DesignerWrapper)_workflowDesigner;
            _dispatcherService = dispatcherService;
        }

        protected override void SaveWorkflow()
        {
            _workflowDesigner.FastSave(_workflowFilePath);
            // After FastSave, raises the changed event so listeners see the edit, with
            // save-activity usage analytics turned off.
            _designerWrapper.RaiseWorkflowChangedEvent(logSaveActivityUsageAnalytics: false);
        }

        protected override bool UpdateNamespaces(IEnumerable<string> notAvailableNamespaces)
        {
            // Removes the unavailable imports in the designer's controller through the dispatcher
            // before the base class rewrites the builder's namespace list.
            _dispatcherService.Invoke(() => _designerWrapper.ImportsDesignerController.RemoveUnavailableImports(notAvailableNamespaces), true);
            
            return base.UpdateNamespaces(notAvailableNamespaces);
        }

        /// <summary>
        /// The as cast yields null when the root is not an ActivityBuilder, which ends the cleanup
        /// early with a null result.
        /// </summary>
        protected override ActivityBuilder GetActivityBuilder() => _workflowDesigner.GetModelService().Root.GetCurrentValue() as ActivityBuilder;
    }
}
