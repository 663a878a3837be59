/*
 * Runs the shared cleanup on a workflow that is not open in the designer. The XAML is read
 * straight from the file, edited by the base class and written back to the same path.
 */
using Microsoft.VisualBasic.Activities;
using System.Activities;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Workflow.Operations;
using UiPath.Studio.DataBaseServer.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Services
{
    class CleanupClosedWorkflow : CleanupWorkflow, ICleanupClosedWorkflow
    {
        private readonly IWorkflowXamlReader _workflowXamlReader;
        private readonly IWorkflowXamlWriter _workflowXamlWriter;

        public CleanupClosedWorkflow(
            IWorkflowXamlReader workflowXamlReader,
            IWorkflowXamlWriter workflowXamlWriter,
            IWorkflowReferencesAnalyzer workflowReferencesAnalyzer,
            IProjectReferencedAssembliesResolver _projectReferencedAssembliesResolver,
            IDataBaseAdapter databaseQueryService)
            : base(workflowReferencesAnalyzer, _projectReferencedAssembliesResolver, databaseQueryService)
        {
            _workflowXamlReader = workflowXamlReader;
            _workflowXamlWriter = workflowXamlWriter;
        }

        /// <summary>
        /// The base class calls this only after Clean has set _workflowFilePath and
        /// _activityBuilder, and only when at least one update changed something.
        /// </summary>
        protected override void SaveWorkflow() => _workflowXamlWriter.SaveToFile(_workflowFilePath, _activityBuilder);
        /// <summary>
        /// A null result makes the base Clean return null without touching the file.
        /// </summary>
        protected override ActivityBuilder GetActivityBuilder() => _workflowXamlReader.LoadFromFile(_workflowFilePath);
    }
}
