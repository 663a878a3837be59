/*
 * Highlights the MessageBox activity. On Next it reads the activity's DisplayName and stores it in
 * the session property bag under MessageBoxTitleProperty, then completes through the base step.
 * The property is read through the workflow tutorial service using the active workflow document's
 * id. If there is no workflow document, or the display name is empty, the step does not complete.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services;
using UiPath.Studio.Tutorial.Shared.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;
using TutorialStrings = UiPath.Studio.Tutorial.Shared.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.RunProject
{
    internal sealed class HighlightMessageBox : HighlightActivityStep
    {
        private ITutorialSessionState _state;
        private readonly IDocumentService _documentService;
        private readonly IWorkflowTutorialServiceProxy _workflowTutorial;

        public HighlightMessageBox(
            HighlightActivityBehavior behavior,
            IDocumentService documentService,
            IWorkflowTutorialServiceProxy workflowTutorial)
            : base(behavior, 
                  "DisplayResult", 
                  TutorialStrings.RunProject_MessageBox_Title, 
                  TutorialStrings.RunProject_MessageBox_Message)
        {
            this._activityIdRefs = new[] { "MessageBox" };
            this._documentService = documentService;
            this._workflowTutorial = workflowTutorial;
        }

        /// <summary>
        /// Only keeps the session state for NextExecute. Base Start is not called, so the initial
        /// scroll-and-select done by HighlightActivityStep.Start does not run for this step.
        /// </summary>
        public override Task Start(ITutorialSessionState state)
        {
            this._state = state;
            return Task.FromResult(true);
        }

        public override Task NextExecute()
        {
            // Without an active workflow document the step stays active and the task carries
            // false.
            if (!(this._documentService.ActiveDocument is IWorkflowDocument workflowDocument))
            {
                return Task.FromResult(false);
            }

            var findArgs = new FindActivityArgs
            {
                WorkflowId = workflowDocument.WorkflowId,
                ActivityIdRef = "MessageBox"
            };
            // ValueText is null when the activity or property is missing or the value is not a
            // plain string. A null or empty title blocks completion just like a missing document.
            string title = this._workflowTutorial.GetActivityProperty(findArgs, "DisplayName")?.ValueText;
            if (string.IsNullOrEmpty(title))
            {
                return Task.FromResult(false);
            }

            // Steps that run later can read the title from this key in the shared property bag.
            this._state.PropertyBag["MessageBoxTitleProperty"] = title;
            return base.NextExecute();
        }
    }
}
