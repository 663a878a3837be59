using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.ViewModels;

/// <summary>
/// The breakpoints panel's view model. A row's change reaches the designer of its workflow when
/// that workflow is open; a closed workflow takes the project's breakpoints, which the rows share,
/// when it is opened.
/// </summary>
public class BreakpointsViewModel : NotifyPropertyChangedImpl, IBreakpointsViewModel
{
    private readonly IDocumentService _documentService;
    private readonly IDesignerBreakpointsService _designerBreakpointsService;
    private readonly IBreakpointSettingsEditorBase _settingsEditor;

    public BreakpointsViewModel(
        IDocumentService documentService,
        IDesignerBreakpointsService designerBreakpointsService,
        IBreakpointSettingsEditorBase settingsEditor)
    {
        _documentService = documentService;
        _designerBreakpointsService = designerBreakpointsService;
        _settingsEditor = settingsEditor;

        UpdateBreakpointStateCommand = new Command<BreakpointViewModel>(row => Run(UpdateBreakpointState, row), row => row != null);
        EditBreakpointSettingsCommand = new Command<BreakpointViewModel>(row => Run(EditBreakpointSettings, row), row => row != null);
    }

    /// <summary>The panel that shows this view model; set and cleared by the panel itself.</summary>
    public IBreakpointsPanel Panel { get; set; }

    public ICommand UpdateBreakpointStateCommand { get; }

    public ICommand EditBreakpointSettingsCommand { get; }

    /// <summary>
    /// The row has already written its state into its breakpoint; the open designer's copy of that
    /// breakpoint gets the same state.
    /// </summary>
    private async Task UpdateBreakpointState(BreakpointViewModel row)
    {
        var workflowId = GetOpenWorkflowId(row);
        if (workflowId == null)
        {
            return;
        }

        await PushToDesigner(workflowId, row.Breakpoint);
    }

    /// <summary>
    /// Opens the settings editor on a copy of the row's breakpoint, so a cancelled edit (null)
    /// leaves the row as it was. The panel's focus and selection are kept across the edit.
    /// </summary>
    private async Task EditBreakpointSettings(BreakpointViewModel row)
    {
        var workflowId = GetOpenWorkflowId(row);
        var selection = Panel?.GetSelectedItems();
        Panel?.SaveFocus();
        try
        {
            var edited = _settingsEditor.Edit(workflowId, row.Breakpoint.Clone());
            if (edited == null)
            {
                return;
            }

            row.Breakpoint.ConditionalExpression = edited.ConditionalExpression;
            row.Breakpoint.ActionExpression = edited.ActionExpression;
            row.Breakpoint.ExpectedHitCounter = edited.ExpectedHitCounter;
            row.Breakpoint.ShouldContinueAfterAction = edited.ShouldContinueAfterAction;
            row.IsEnabled = edited.IsEnabled;

            if (workflowId != null)
            {
                await PushToDesigner(workflowId, row.Breakpoint);
            }
        }
        finally
        {
            if (selection != null)
            {
                Panel?.SelectItems(selection);
            }

            Panel?.RestoreFocus();
        }
    }

    /// <summary>
    /// Commands return nothing, so a failure of the designer call is traced here.
    /// </summary>
    private static async void Run(Func<BreakpointViewModel, Task> action, BreakpointViewModel row)
    {
        try
        {
            await action(row);
        }
        catch (Exception e)
        {
            e.Trace();
        }
    }

    /// <summary>
    /// Reads the designer's breakpoints, replaces the one of the same activity and sets them back.
    /// </summary>
    private async Task PushToDesigner(string workflowId, Breakpoint breakpoint)
    {
        var current = await _designerBreakpointsService.UpdateBreakpoints(workflowId);
        if (current == null)
        {
            return;
        }

        var updated = current
            .Select(b => b.ActivityId == breakpoint.ActivityId ? breakpoint.Clone() : b)
            .ToList();
        await _designerBreakpointsService.SetBreakpoints(workflowId, updated);
    }

    /// <summary>
    /// The id of the open workflow whose file is the row's (its path relative to the project, in
    /// any case); null when that workflow is not open.
    /// </summary>
    private string GetOpenWorkflowId(BreakpointViewModel row)
    {
        if (string.IsNullOrEmpty(row.RelativeFilePath))
        {
            return null;
        }

        var relativePath = row.RelativeFilePath.Replace('/', Path.DirectorySeparatorChar);
        var document = _documentService.Documents
            .OfType<IWorkflowDocument>()
            .FirstOrDefault(d => d.FilePath != null &&
                (d.FilePath.Equals(relativePath, StringComparison.OrdinalIgnoreCase) ||
                 d.FilePath.EndsWith(Path.DirectorySeparatorChar + relativePath, StringComparison.OrdinalIgnoreCase)));
        return document?.WorkflowId;
    }
}
