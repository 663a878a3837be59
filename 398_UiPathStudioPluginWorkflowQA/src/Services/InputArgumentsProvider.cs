/*
 * Lets the user pick data-variation rows for a test case and turns them into input-argument
 * dictionaries. It also adds named string input arguments to a workflow document. GetArguments
 * builds a fresh view model from the factory, initializes it with the current project and the
 * document as a test case file, and shows it in a modal window. AddArgumentsToDocument edits the
 * workflow through the workflow management service and then saves the document.
 */
using System.Activities;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.QA.Dialogs;
using UiPath.Studio.Plugin.Workflow.QA.Extensions;
using UiPath.Studio.Plugin.Workflow.QA.ViewModels;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class InputArgumentsProvider : IInputArgumentsProvider
    {
        private readonly IProjectService _projectService;
        private readonly ViewDataVariationViewModel.Factory _viewDataVariationViewModelFactory;
        private readonly IWindowFactory _windowsFactory;
        private readonly IWorkflowManagementService _workflowManagementService;
        private readonly IDocumentService _documentService;

        public InputArgumentsProvider(
            IProjectService projectService,
            IWorkflowManagementService wfManagementService,
            IDocumentService documentService,
            ViewDataVariationViewModel.Factory viewDataVariationViewModelFactory,
            IWindowFactory windowsFactory)
        {
            _projectService = projectService;
            _workflowManagementService = wfManagementService;
            _documentService = documentService;
            _viewDataVariationViewModelFactory = viewDataVariationViewModelFactory;
            _windowsFactory = windowsFactory;
        }

        public async Task<IEnumerable<IDictionary<string, object>>> GetArguments(
            IDocument document)
        {
            // With no open project nothing is shown, and the method returns null, just as when the
            // dialog is not confirmed.
            if (_projectService.CurrentProject != null)
            {
                var context = _viewDataVariationViewModelFactory();

                await context.InitializeData(
                    _projectService.CurrentProject,
                    _projectService.DocumentAsTestCaseFile(document));

                // ShowDialog can return null as well as false, and both mean the selection is
                // discarded.
                var dialogResult = _windowsFactory.ShowDialog<ViewDataVariationWindow>(context) ?? false;

                if (dialogResult)
                {
                    // Each selected row becomes one dictionary mapping every column name of its
                    // table to that row's cell. For example, columns User and Password with two
                    // selected rows yield two dictionaries of two entries each.
                    return context.SelectedItems
                        .Select(i => i.Row)
                        .ToList()
                        ?.Select(
                            row => row.Table.Columns.Cast<DataColumn>()
                                .ToDictionary(c => c.ColumnName, c => row[c]))
                        .ToList();
                }
            }

            return null;
        }

        public async Task AddArgumentsToDocument(
            Dictionary<string, object> argumentsWithDefaultValue,
            IWorkflowDocument document)
        {
            // A null document is ignored without adding arguments or saving.
            if (document == null)
            {
                return;
            }

            foreach (var argument in argumentsWithDefaultValue)
            {
                try
                {
                    // Each entry becomes an In argument of type string holding the value's text,
                    // and a null value is passed as null.
                    _workflowManagementService.AddLiteralArgument<string>(
                        document.WorkflowId,
                        argument.Key,
                        ArgumentDirection.In,
                        argument.Value?.ToString());
                }
                catch (System.ArgumentException)
                {
                }
            }

            // invoke on _documentService to update current test case document
            await _documentService.SaveAsync(document);
        }
    }
}
