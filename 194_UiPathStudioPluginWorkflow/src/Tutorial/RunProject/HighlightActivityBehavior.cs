/*
 * Shared helper that lets tutorial steps act on activities of the active workflow by their IdRef.
 * Each query builds FindActivityArgs from the active document's workflow id and the given IdRef,
 * then forwards the call to IWorkflowTutorialServiceProxy. When the active document is not a
 * workflow document, each query returns a neutral result (None, null, false or no action) without
 * calling the service. Update opens the project's default entry point when no document is active,
 * which is what later lets those queries succeed.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services;
using UiPath.Studio.Tutorial.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal class HighlightActivityBehavior
    {
        private readonly IDocumentService _documentService;
        private readonly IProjectService _projectService;
        private readonly IWorkflowTutorialServiceProxy _workflowTutorialService;

        public HighlightActivityBehavior(
            IWorkflowTutorialServiceProxy workflowTutorialService,
            IDocumentService documentService,
            IProjectService projectService)
        {
            this._workflowTutorialService = workflowTutorialService;
            this._documentService = documentService;
            this._projectService = projectService;
        }

        /// <summary>
        /// Returns the activity's visible bounds as computed by the service, or
        /// FindActivityResult.None when no workflow document is active.
        /// </summary>
        public FindActivityResult FindActivity(string activityIdRef)
        {
            FindActivityArgs findArgs = this.GetFindArgs(activityIdRef);
            if (findArgs == null)
            {
                return FindActivityResult.None;
            }

            return this._workflowTutorialService.FindActivity(findArgs);
        }

        /// <summary>
        /// Asks the service to turn the named string argument into a literal. It silently does
        /// nothing when no workflow document is active.
        /// </summary>
        public void TryEnsureLiteral(string activityIdRef, string propertyName)
        {
            FindActivityArgs findArgs = this.GetFindArgs(activityIdRef);
            if (findArgs == null)
            {
                return;
            }

            this._workflowTutorialService.TryEnsureLiteral(findArgs, propertyName);
        }

        /// <summary>
        /// Does nothing when any document is already active, even one that is not a workflow. It
        /// also returns without opening anything when the project or its entry point is missing.
        /// </summary>
        public async Task Update()
        {
            // Ensure we've opened our highlighted activity's document.
            if (this._documentService.ActiveDocument == null)
            {
                var entryPoint = this._projectService.CurrentProject?.DefaultEntryPoint;

                if (entryPoint == null)
                {
                    return;
                }

                await this._documentService.OpenAsync(new OpenInformation { Path = entryPoint.Location });
            }
        }

        /// <summary>
        /// Returns the property's text value and category, or null when no workflow document is
        /// active or the service finds nothing.
        /// </summary>
        internal PropertyInfo GetActivityProperty(string idRef, string propertyName)
        {
            FindActivityArgs findArgs = this.GetFindArgs(idRef);
            if (findArgs == null)
            {
                return null;
            }

            return this._workflowTutorialService.GetActivityProperty(findArgs, propertyName);
        }

        /// <summary>
        /// Returns false without an active workflow document; otherwise it passes on the service's
        /// result.
        /// </summary>
        internal bool TryScrollActivityIntoView(string activityIdRef, bool setSelected)
        {
            FindActivityArgs findArgs = this.GetFindArgs(activityIdRef);
            if (findArgs == null)
            {
                return false;
            }

            return this._workflowTutorialService.TryScrollIntoView(findArgs, setSelected);
        }
        /// <summary>
        /// The pattern match both checks the type and extracts the workflow document. A null
        /// ActiveDocument fails the match as well.
        /// </summary>
        private FindActivityArgs GetFindArgs(string activityIdRef)
        {
            if (!(this._documentService.ActiveDocument is IWorkflowDocument workflowDocument))
            {
                return null;
            }

            return new FindActivityArgs
            {
                ActivityIdRef = activityIdRef,
                WorkflowId = workflowDocument.WorkflowId
            };
        }
    }
}
