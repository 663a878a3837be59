/*
 * Renames the symbol at the caret across the project through an OmniSharp service. Execute starts
 * RenameInternal and returns without waiting for it. A go-to-definition request first decides
 * whether renaming is allowed. If no definition is found, or the first definition is a source-link
 * file, an error box is shown once the context menu has closed. Otherwise a rename dialog asks for
 * the new name. When it is confirmed, the dispatcher saves all documents and asks the server for
 * per-file text changes. Files open in an editor are edited through that editor, saved and
 * reparsed later. Other files are rewritten on disk and pushed back to the server's buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Studio.App.Desktop.ProjectItems.ViewModels;
using UiPath.Studio.App.Desktop.ProjectItems.Views;
using UiPath.Studio.App.Desktop.ViewModels;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using System.IO.Abstractions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;

internal class RenameCommandAction : EditActionBase, IOmnisharpCommand
{
    private readonly IWindowFactory _windowDirectory;
    private readonly IOmnisharpService _omnisharpService;
    private readonly ISimpleDocumentService _simpleDocumentService;
    private readonly ICodeEditorRepository _codeEditorRepository;
    private readonly IDispatcherService _dispatcherService;
    private readonly IFileSystem _fileSystem;
    private readonly ICodeAnalysisService _codeAnalysisService;
    private readonly ISimpleMessageBoxService _simpleMessageBoxService;

    /// <summary>
    /// Kept in a field so the handler can refer to itself and unsubscribe after running once.
    /// </summary>
    private RoutedEventHandler _closedEventHandler;

    public RenameCommandAction(
        IWindowFactory windowDirectory,
        IOmnisharpService omnisharpService,
        ISimpleDocumentService simpleDocumentService,
        ICodeEditorRepository codeEditorRepository,
        IDispatcherService dispatcherService,
        IFileSystem fileSystem,
        ICodeAnalysisService codeAnalysisService,
        ISimpleMessageBoxService simpleMessageBoxService)
        : base(nameof(RenameCommandAction))
    {
        _windowDirectory = windowDirectory;
        _omnisharpService = omnisharpService;
        _simpleDocumentService = simpleDocumentService;
        _codeEditorRepository = codeEditorRepository;
        _dispatcherService = dispatcherService;
        _fileSystem = fileSystem;
        _codeAnalysisService = codeAnalysisService;
        _simpleMessageBoxService = simpleMessageBoxService;
    }

    public EventHandler Executing { get; set; }

    public EventHandler<AnalyticsErrorEventArgs> Faulted { get; set; }

    /// <summary>
    /// Beyond the editable-document and initialized-model checks, the word at the caret must
    /// contain something other than whitespace.
    /// </summary>
    public override bool CanExecute(IEditorView view) => base.CanExecute(view)
        && !view.SyntaxEditor.Document.IsReadOnly
        && _codeAnalysisService.IsModelInitialized
        && view.GetCurrentWordText().Trim().IsNullOrEmpty() == false;

    public override void Execute(IEditorView view)
    {
        _ = RenameInternal(view);
    }

    private async Task RenameInternal(IEditorView view)
    {
        // The first value is false when no definitions come back, meaning there is nothing to
        // rename; the second is true when the first definition lives in a source-link file.
        var (isMetadata, isRenamingPackage) = await IsMetadata(view);

        if (!isMetadata)
        {
            // The error box is deferred until the context menu, if open, has closed.
            CallbackAfterContextMenuClose(view, () =>
            {
                _simpleMessageBoxService.Show(strings.RenameMetadataNoIdentifierErrorMessage, null, MessageBoxImage.Error, MessageBoxButton.OK, null);
            });

            return;
        }

        if (isRenamingPackage == true)
        {
            CallbackAfterContextMenuClose(view, () =>
            {
                _simpleMessageBoxService.Show(strings.RenameMetadataErrorMessage, null, MessageBoxImage.Error, MessageBoxButton.OK, null);
            });

            return;
        }

        // The dialog starts with the current word; FinalName is read from this view model after
        // the dialog closes.
        var renameVM = new RenameDialogViewModel(view.GetCurrentWordText(), false) { };
        // GetValueOrDefault maps a null dialog result to false, so closing the dialog without
        // confirming cancels the rename.
        var renameDialog = _windowDirectory.CreateWindow<RenameDialog>(renameVM).ShowDialog().GetValueOrDefault();

        if (renameDialog)
        {
            await _dispatcherService.InvokeAsync(async () =>
            {
                try
                {
                    Executing.SafeInvoke(this);

                    // All open documents are saved before the rename request is made.
                    await _simpleDocumentService.SaveAll();

                    // The word range is read again here, after the dialog, from the view's current
                    // state.
                    var currentWordTextRange = view.GetCurrentWordTextRange();
                    var position = view.CurrentSnapshot.OffsetToPosition(currentWordTextRange.FirstOffset);

                    // ApplyTextChanges false with WantsTextChanges true asks the server to return
                    // the edits per file rather than apply them; they are applied in the loop
                    // below.
                    var renameRequest = new RenameRequest()
                    {
                        ApplyChangesTogether = false,
                        ApplyTextChanges = false,
                        FileName = view.SyntaxEditor.Document.FileName,
                        RenameTo = renameVM.FinalName,
                        WantsTextChanges = true,
                        Line = position.Line,
                        Column = position.Character
                    };

                    var response = await _omnisharpService.Rename(renameRequest);

                    var editors = _codeEditorRepository.GetAllEditors()
                        .Where(x => x.FilePath != null)
                        .ToDictionary(x => x.FilePath, x => x);

                    foreach (var change in response.Changes)
                    {
                        // Files open in an editor are edited through its document, saved, and
                        // reparsed 2000 ms later; files not open are edited on disk only when they
                        // have at least one change.
                        if (editors.ContainsKey(change.FileName))
                        {
                            CodedWorkflowsProjectUtilities.ApplyChangesToDocument(editors[change.FileName].Document, change.Changes);
                            await _simpleDocumentService.SaveDocument(change.FileName);

                            DelayParseDocument(editors[change.FileName].Document, 2000);
                        }
                        else if (change.Changes.Any())
                        {
                            await ApplyChangesToFile(change.FileName, change.Changes);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Faulted?.SafeInvoke(this, new(ex.Message, ex.StackTrace, ex.GetErrorDetails()));
                }
            });
        }
    }

    private async Task<(bool IsMetadata, bool SourceLink)> IsMetadata(IEditorView view)
    {
        var currentWordTextRange = view.GetCurrentWordTextRange();
        var position = view.CurrentSnapshot.OffsetToPosition(currentWordTextRange.FirstOffset);
        var responseV2 = await _omnisharpService.GoToDefinitionV2(new()
        {
            FileName = view.SyntaxEditor.Document.FileName,
            Line = position.Line,
            Column = position.Character,
            WantMetadata = true,
            ApplyChangesTogether = true
        });

        // The first value only checks that a Definitions list exists; the second inspects the file
        // name of its first entry alone.
        return (responseV2?.Definitions != null, responseV2?.Definitions != null && CodedWorkflowsProjectUtilities.IsSourceLink(responseV2.Definitions[0].Location.FileName));
    }

    private void CallbackAfterContextMenuClose(IEditorView view, Action callback)
    {
        if (!view.SyntaxEditor.ContextMenu.IsOpen)
        {
            callback.Invoke();
            return;
        }

        // The handler runs the callback and then detaches itself, so one menu close triggers the
        // callback exactly once.
        _closedEventHandler = (sender, e) =>
        {
            callback.Invoke();

            view.SyntaxEditor.ContextMenu.Closed -= _closedEventHandler;
        };

        view.SyntaxEditor.ContextMenu.Closed += _closedEventHandler;
        // Closing the menu raises Closed, which runs the callback through the handler above.
        view.SyntaxEditor.ContextMenu.IsOpen = false;
    }

    private async Task ApplyChangesToFile(string filePath, List<TextChange> changes)
    {
        // Line endings are turned into "\n" before offsets are computed, and the file is written
        // back with "\n" endings.
        var text = _fileSystem.File.ReadAllText(filePath);

        text = text.Replace("\r\n", "\n");

        // Changes are applied from last to first, so each change's positions, which refer to the
        // original text, stay valid.
        foreach (var change in changes.OrderByDescending(c => c.StartLine).ThenByDescending(c => c.StartColumn))
        {
            // Offsets are worked out from line and column against the text as edited so far.
            var (startOffset, endOffset) = CodedWorkflowsProjectUtilities.OffsetFromChange(text, change.StartLine, change.StartColumn, change.EndLine, change.EndColumn);

            text = ReplaceAt(text, startOffset, endOffset - startOffset, change.NewText);
        }

        _fileSystem.File.WriteAllText(filePath, text);

        // The server's buffer is given the same text just written, with FromDisk false, so it
        // matches the file on disk.
        await _omnisharpService.UpdateBuffer(new()
        {
            Buffer = text,
            FileName = filePath,
            ApplyChangesTogether = true,
            FromDisk = false
        });
    }

    /// <summary>
    /// The removal length is clamped to the characters left after index: in "abcdef" with index 4
    /// and length 5, only "ef" is removed before replace is inserted at 4.
    /// </summary>
    private static string ReplaceAt(string str, int index, int length, string replace) =>
        str.Remove(index, Math.Min(length, str.Length - index)).Insert(index, replace);

    /// <summary>
    /// The delay runs on a pool task that is not awaited; after it ends, the continuation queues a
    /// parse request on the document.
    /// </summary>
    private static void DelayParseDocument(IEditorDocument document, int milliseconds) => Task.Run(async () =>
        await Task.Delay(milliseconds).ContinueWith(task => document.QueueParseRequest()));
}
