/*
 * Wraps a command for the toolbar and ties its visibility to the active document: it shows only
 * while that document maps to a test case file in the current project.
 */
using System.Windows.Media;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.Extensions;

namespace UiPath.Studio.Plugin.Workflow.QA.Commands
{
    public class ArgumentExecutionCommand : ExecutionCommandBase
    {
        private readonly IDocumentService _documentService;
        private readonly IProjectService _projectService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ArgumentExecutionCommand"/> class
        /// </summary>
        public ArgumentExecutionCommand(IDocumentService documentService, IProjectService projectService, ICommandBase command, DrawingBrush iconBrush, string label, string tooltip, bool isVisible, bool isEnabled)
        {
            _documentService = documentService;
            _projectService = projectService;
            Command = command;
            IconBrush = iconBrush;
            IsEnabled = isEnabled;
            IsVisible = isVisible;
            Label = label;
            Tooltip = tooltip;
        }

        /// <summary>
        /// Factory signature for container-created instances: the two services are injected and the
        /// caller supplies the rest. With the defaults, the command starts hidden and enabled until
        /// UpdateCommand runs.
        /// </summary>
        internal delegate ArgumentExecutionCommand Factory(
            ICommandBase command,
            DrawingBrush iconBrush,
            string label,
            string tooltip,
            bool isVisible = false,
            bool isEnabled = true);

        /// <inheritdoc/>
        public override void UpdateCommand()
        {
            Command.RaiseCanExecuteChanged();
            // Visible only when the active document resolves to a test case file; a null document
            // service passes null to the lookup.
            IsVisible = _projectService.DocumentAsTestCaseFile(_documentService?.ActiveDocument) != null;
        }
    }
}
