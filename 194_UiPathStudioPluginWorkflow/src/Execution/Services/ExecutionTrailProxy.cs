/*
 * Records execution trail marks for activities as a run progresses. It passes each mark to the
 * inner trail service on the dispatcher. UpdateExecutionState sets the mode. When the first run in
 * a batch starts, it clears the trails and recomputes whether coverage is tracked. When the last
 * run stops, it recomputes again and starts listening for document edits, and an edit drops that
 * document's trail. _coverageTracked then decides both whether AddExecutionTrail records anything
 * and which mark type it uses.
 */
using System;
using System.Threading.Tasks;

using UiPath.Project.ProjectData;
using UiPath.Studio.Plugin.Workflow.Debugger.Execution.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Proxies;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    internal class ExecutionTrailProxy : MarshalByRefServiceProxyBase<IExecutionTrailService>, IExecutionTrailProxy, IExecutionTrailShellService
    {
        private readonly IDocumentService _documentService;
        protected readonly IDispatcherService _dispatcherService;
        private readonly IProjectContextNavigator _projectContextNavigator;
        protected readonly IProjectService _projectService;
        private readonly IDesignerFindService _designerDebugService;

        /// <summary>
        /// Set by UpdateTrailType. It is true only when the run's start document is a test case
        /// file and the project's output type is not TestProject.
        /// </summary>
        protected bool _coverageTracked;

        public ExecutionTrailProxy(IAppDomainController appDomainController, IDocumentService documentService, IDispatcherService dispatcherService, IProjectContextNavigator projectContextNavigator, IProjectService projectService, IDesignerFindService designerDebugService) : base(appDomainController)
        {
            _documentService = documentService;
            _dispatcherService = dispatcherService;
            _projectContextNavigator = projectContextNavigator;
            _projectService = projectService;
            _designerDebugService = designerDebugService;
        }

        /// <summary>
        /// Returns null when nothing is recorded. Otherwise it opens the workflow document so the
        /// activity reference can be resolved, picks the mark type, and then adds the trail on the
        /// dispatcher.
        /// </summary>
        public virtual async Task<ActivityExecutionTrail> AddExecutionTrail(IExecutionStateContext context)
        {
            ActivityExecutionTrail executionTrail = null;
            if (CanAddTrail(context))
            {
                IWorkflowDocument doc = await _projectContextNavigator.OpenDocumentAsync(context.WorkflowPath);
                string activityIdRef = GetActivityIdRef(context, doc);
                ActivityMarkType type = await GetTrailType(context);
                executionTrail = new ActivityExecutionTrail(activityIdRef, context.WorkflowPath, type);
                await _dispatcherService.InvokeAsync(() =>
                {
                    InnerService.AddExecutionTrail(executionTrail);
                });
            }
            return executionTrail;
        }

        /// <summary>
        /// A missing record, or a faulted record that is already closed, adds nothing. Otherwise a
        /// trail is added in coverage mode, or when the context itself asks for a trail.
        /// </summary>
        protected bool CanAddTrail(IExecutionStateContext context)
        {
            if (context.CurrentRecord == null)
            {
                return false;
            }
            if (context.IsFaultedCurrentRecordClosed)
            {
                return false;
            }
            return _coverageTracked || context.HasExecutionTrail;
        }

        /// <summary>
        /// In coverage mode the result is ActivityCoverage, unless the record's document can't be
        /// found or is a test case file; either case gives None. Outside coverage mode a faulted
        /// record gives ExecutionTrailError. For example, a record that closed without a fault
        /// gives ExecutionTrailFinished, and one still open gives None.
        /// </summary>
        protected virtual async Task<ActivityMarkType> GetTrailType(IExecutionStateContext context)
        {
            if (_coverageTracked)
            {
                IWorkflowDocument document = _documentService.GetDocumentByTrackRecord(context.CurrentRecord);
                if (document == null)
                {
                    return ActivityMarkType.None;
                }
                
                if (_projectService.GetProjectItemForDocument(document) is TestCaseFileProjectItem)
                {
                    return ActivityMarkType.None;
                }

                return ActivityMarkType.ActivityCoverage;
            }

            if (context.CurrentRecord.IsFaulted)
            {
                return ActivityMarkType.ExecutionTrailError;
            }else
            {
                return context.CurrentRecord.IsClosed ? ActivityMarkType.ExecutionTrailFinished : ActivityMarkType.None;
            }
        }

        public virtual async Task Clear()
        {
            await _dispatcherService.InvokeAsync(InnerService.Clear);
        }

        public async Task UpdateExecutionState(IExecutionStateContext context)
        {
            ExecutionState state = context.State;
            // A missing config counts as the first run of a batch, through ?? true, but never as
            // the last, through ?? false. So a start with no config always clears the trails.
            if ((state == ExecutionState.Starting && ((context.Config?.FirstExecutionInBatch) ?? true)))
            {
                await Clear();
                UpdateTrailType(context);
                // Unsubscribing here stops edits made during a batch from removing trails.
                _documentService.DocumentModified -= DocumentService_DocumentModified;
            }
            else if (state == ExecutionState.Stopped && ((context.Config?.LastExecutionInBatch) ?? false))
            {
                UpdateTrailType(context);
                // Removing the handler before adding it keeps a single subscription, even if the
                // last stop is reported more than once.
                _documentService.DocumentModified -= DocumentService_DocumentModified;
                _documentService.DocumentModified += DocumentService_DocumentModified;
            }
            
        }

        /// <summary>
        /// For example, a test case start document gives true in a project whose output type is not
        /// TestProject, and false when it is TestProject. A missing project model leaves outputType
        /// null, which does not equal TestProject.
        /// </summary>
        protected virtual void UpdateTrailType(IExecutionStateContext context)
        {
            OutputType? outputType = (_projectService.CurrentProject as IWorkflowProjectModel)?.OutputType;
            // A missing config has no start document, so coverage is not tracked.
            IProjectItem projectItem = context.Config == null ? null : _projectService.GetProjectItemForDocument(context.Config.StartDocument);
            _coverageTracked = projectItem is TestCaseFileProjectItem && 
                outputType != OutputType.TestProject;
        }

        /// <summary>
        /// Drops the whole trail of the modified file. This call runs directly, not through the
        /// dispatcher.
        /// </summary>
        private void DocumentService_DocumentModified(object sender, UiPath.Studio.Contracts.DocumentEventArgs e)
        {
            InnerService.RemoveExecutionTrail(e.Document.FilePath);
        }

        /// <summary>
        /// The context's workflow id is preferred. When it is null or empty, the opened document's
        /// id is used instead.
        /// </summary>
        private string GetActivityIdRef(IExecutionStateContext context, IWorkflowDocument document)
        {
            var workflowId = context.WorkflowId;
            if (string.IsNullOrEmpty(workflowId))
            {
                workflowId = document.WorkflowId;
            }
            return _designerDebugService.GetSelectableLocationDetails(workflowId, context.ActivityId).ActivityIdRef;
        }
    }
}
