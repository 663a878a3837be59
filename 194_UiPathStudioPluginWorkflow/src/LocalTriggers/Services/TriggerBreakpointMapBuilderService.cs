using System.Collections.Generic;
using System.Linq;
using System.Activities;
using System.Activities.Presentation.ViewState;
using UiPath.WorkflowProcessor.Common.Interfaces;
using UiPath.Studio.Workflow.Shared.Triggers;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Extensions;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Services
{
    /// <summary>
    /// Trigger Breakpoint Map Builder configures necessary information to map breakpoints from main workflow to
    /// each desired local triggers. Main workflow will typically need to assign same idRef to breakpoints that should allow
    /// for breakpoints to be inherited from local triggers. Build breakpoint map service will modifiy ensure they have
    /// unique idRef across workflows.
    /// </summary>
    public class TriggerBreakpointMapBuilderService : ITriggerBreakpointMapBuilderService
    {
        /// <summary>
        /// Collects mappings across every MapBreakpoints call until ClearBreakpoints runs, so
        /// mapping the same workflow twice adds duplicate entries.
        /// </summary>
        private readonly List<BreakpointMapping> _breakpointMappings = new();

        /// <summary>
        /// Map Breakpoints from local trigger to main workflow or safe guard. This breakpoints are usually created but
        /// not used in debugging. With exception to condition breakpoints in local trigger of either true or false.
        /// </summary>
        /// <param name="workflow">Local Trigger workflow</param>
        /// <param name="generatedMainAbsolutePath">Generated main file path</param>
        public void MapBreakpoints(WorkflowDocumentInfo workflow, string generatedMainAbsolutePath)
        {
            // This mutates the activities' IdRefs in place, so calling it twice on the same
            // workflow prefixes them again.
            _breakpointMappings.AddRange(MakeIdRefsUnique(workflow, generatedMainAbsolutePath));
        }

        /// <summary>
        /// Clear breakpoint mapping between local and main workflows.
        /// </summary>
        public void ClearBreakpoints()
        {
            _breakpointMappings.Clear();
        }

        /// <summary>
        /// Return overall list of breakpoint mappings. Used to map breakpoints from main workflow to appropriate 
        /// local trigger.
        /// </summary>
        /// <returns>List of breakpoints mappings.</returns>
        public List<BreakpointMapping> GetBreakpoints()
        {
            // Returns the live list rather than a copy, so a later ClearBreakpoints or
            // MapBreakpoints call changes what a caller is holding.
            return _breakpointMappings;
        }

        /// <summary>
        /// Make Breakpoints unique by updating IdRef of activities in workflow to be unique across project. Returns the breakpoint
        /// mapping between local and main workflow.
        /// </summary>
        /// <param name="workflow">Local Trigger workflow</param>
        /// <param name="outputDocumentPath">Generated main file path</param>
        private static List<BreakpointMapping> MakeIdRefsUnique(WorkflowDocumentInfo workflow, string outputDocumentPath)
        {
            // The prefix comes from the document's relative path, so identical IdRefs in different
            // trigger files become distinct in the generated main.
            var prefix = GetWorkflowIdRefPrefix(((IWorkflow)workflow.Document).RelativePath);

            return workflow
                .DynamicActivity
                .GetAllActivitiesWithParent(true)
                .Select(a => a.Item2)
                .Where(a => a != null && !string.IsNullOrEmpty(WorkflowViewState.GetIdRef(a)))
                .Select(a =>
                {
                    var idRef = WorkflowViewState.GetIdRef(a);
                    // For example, "Triggers\\A.xaml" with IdRef "Seq_1" becomes
                    // "Triggers_A.xaml_Seq_1".
                    var newIdRef = prefix + "_" + idRef;
                    WorkflowViewState.SetIdRef(a, newIdRef);

                    // Source is the renamed activity in the generated main, and Destination is the
                    // original IdRef in the trigger file where the user set the breakpoint.
                    return new BreakpointMapping
                    {
                        SourceIdRef = newIdRef,
                        SourceDocumentAbsolutePath = outputDocumentPath,
                        DestinationIdRef = idRef,
                        DestinationDocumentAbsolutePath = workflow.Document.DocumentAbsolutePath
                    };
                })
                .ToList();
        }

        /// <summary>
        /// Returns the IdRef prefix passed workflow document relative path.
        /// </summary>
        /// <param name="documentRelativePath">Document Relative Path</param>
        /// <returns>Unique prefix based on relative path</returns>
        private static string GetWorkflowIdRefPrefix(string documentRelativePath)
        {
            // Both separator styles map to "_", so "a/b.xaml" and "a\\b.xaml" produce the same
            // prefix.
            return documentRelativePath.Replace("\\", "_").Replace("/", "_");
        }
    }
}
