/*
 * Applies the project's code editor settings to Actipro SyntaxEditor controls and keeps them in
 * step with later changes. When the settings endpoint reports a change, every editor from the
 * repository is re-initialized on the dispatcher. InitializeSettings copies the font, tab, margin
 * and visibility values, then attaches or detaches handlers for selection-match highlighting,
 * reference highlighting and error squiggles. Reference highlighting subscribes a per-editor
 * handler to the analysis service's model-updated event. That handler asks OmniSharp for usages of
 * the word at the caret in the same file and tags each one. Two concurrent dictionaries keyed by
 * editor hold the last caret offset and that handler, and RemoveSyntaxEditorFromCache discards
 * both.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Implementation;
using UiPath.Shared;
using UiPath.Studio.Contracts.CodedWorkflow;
using UiPath.Shared.Extensions;
using UiPath.Project;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analysis.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Taggers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Interfaces;
using UiPath.Activities.Contracts;

#nullable enable
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services
{
    /// <summary>
    /// Handle the user settings for the code editor.
    /// </summary>
    internal class CodeEditorSettingsService : ICodeEditorSettingsService
    {
        private readonly ICodeSettingsProjectEndpoint _codeSettingsProjectEndpoint;
        private readonly IOmnisharpService _omnisharpService;
        private readonly ICodeAnalysisService _codeAnalysisService;
        private readonly IWorkflowDesignerInfo _workflowDesignerInfo;
        private readonly IDispatcherService _dispatcherService;
        private readonly ICodeEditorRepository _codeEditorRepository;

        /// <summary>
        /// Caret offset at which reference highlighting last ran, per editor. It lets the handler
        /// skip model updates when the caret has not moved and the model is unchanged.
        /// </summary>
        private readonly ConcurrentDictionary<SyntaxEditor, int> _lastPositionUpdatedOmnisharp = new ConcurrentDictionary<SyntaxEditor, int>();

        /// <summary>
        /// Per-editor handler delegate, kept so the same instance can later be removed from
        /// OmnisharpModelUpdated; a newly built lambda would not match the subscribed one.
        /// </summary>
        private readonly ConcurrentDictionary<SyntaxEditor, AsyncEventHandler<OmnisharpUpdatedEventArgs>>
            _highlightEvent = new ConcurrentDictionary<SyntaxEditor, AsyncEventHandler<OmnisharpUpdatedEventArgs>>();

        public CodeEditorSettingsService(ICodeSettingsProjectEndpoint codeSettingsProjectEndpoint,
            IOmnisharpService omnisharpService,
            ICodeAnalysisService codeAnalysisService,
            ICodeEditorRepository codeEditorRepository,
            IWorkflowDesignerInfo workflowDesignerInfo,
            IDispatcherService dispatcherService)
        {
            _codeSettingsProjectEndpoint = codeSettingsProjectEndpoint;
            _omnisharpService = omnisharpService;
            _codeAnalysisService = codeAnalysisService;
            _workflowDesignerInfo = workflowDesignerInfo;
            _dispatcherService = dispatcherService;
            _codeEditorRepository = codeEditorRepository;
            // From here on, every settings change re-applies the settings to all editors the
            // repository returns.
            _codeSettingsProjectEndpoint.CodeEditorSettingsChanged += _codeSettingsProjectEndpoint_CodeEditorSettingsChanged;
        }

        private async Task _codeSettingsProjectEndpoint_CodeEditorSettingsChanged(object sender, EventArgs e)
        {
            // Editor properties are set on the dispatcher's thread, and the await lets the raiser
            // of the event wait until all editors are updated.
            await _dispatcherService.InvokeAsync(()=>
            {
                foreach (var editor in _codeEditorRepository.GetAllEditors())
                {
                    InitializeSettings(editor.SyntaxEditor);
                }
            });
        }

        /// <summary>
        /// Called for a new editor and again on each settings change, so every handler is removed
        /// before it is added and repeated calls never stack subscriptions.
        /// </summary>
        public void InitializeSettings(SyntaxEditor syntaxEditor)
        {
            var settings = _codeSettingsProjectEndpoint.CodeEditorSettings;
            // A locally installed font is referenced with the "./#Name" family form; otherwise the
            // name is passed as a plain family name.
            if (CodeEditorSettingsUtils.IsFontInstalledLocally(settings.FontName))
                syntaxEditor.FontFamily = new FontFamily($"./#{settings.FontName}");
            else
                syntaxEditor.FontFamily = new FontFamily(settings.FontName);

            // The document can be null; tab settings are applied only when one exists.
            if (syntaxEditor.Document != null)
            {
                syntaxEditor.Document.AutoConvertTabsToSpaces = settings.AutoConvertTabToSpace;
                syntaxEditor.Document.TabSize = settings.TabSize;
            }
            syntaxEditor.FontSize = settings.FontSize;
            syntaxEditor.IsWhitespaceVisible = settings.ViewWhiteSpace;
            syntaxEditor.IsCurrentLineHighlightingEnabled = settings.HighlightCurrentLine;
            syntaxEditor.AreIndentationGuidesVisible = settings.ShowStructureGuideLines;
            syntaxEditor.IsLineNumberMarginVisible = settings.AreLineNumbersVisible;
            syntaxEditor.IsSelectionMarginVisible = settings.IsSelectionMarginVisible;
            syntaxEditor.IsIndicatorMarginVisible = settings.IsIndicatorMarginVisible;
            // The remaining features all work through the document, so an editor without one gets
            // only the view-level properties above.
            if (syntaxEditor.Document == null)
                return;

            if (settings.ShowSelectionMatches)
            {
                // Removing before adding leaves exactly one subscription no matter how often this
                // runs.
                syntaxEditor.ViewSelectionChanged -= SyntaxEditor_SelectionMatches;
                syntaxEditor.ViewSelectionChanged += SyntaxEditor_SelectionMatches;
            }
            else if (!settings.ShowSelectionMatches)
            {
                // When the feature is turned off, existing match highlights are cleared so they do
                // not linger.
                if (syntaxEditor.Document.Properties.TryGetValue(typeof(HighlightSelectionMatchesTagger), out HighlightSelectionMatchesTagger tagger))
                    tagger.Clear();
                syntaxEditor.ViewSelectionChanged -= SyntaxEditor_SelectionMatches;
            }

            if (settings.HighlightReferences)
            {
                // TryAdd keeps an existing entry, so on a repeated call the editor keeps its
                // original caret offset and original handler delegate.
                _lastPositionUpdatedOmnisharp.TryAdd(syntaxEditor, syntaxEditor.ActiveView.Selection.CaretOffset);
                _highlightEvent.TryAdd(syntaxEditor, (sender, e) => _codeAnalysisService_ModelUpdatedHighlightReferences(sender, e, syntaxEditor));
                syntaxEditor.ViewSelectionChanged -= SyntaxEditor_HighlightReferencesClear;
                syntaxEditor.ViewSelectionChanged += SyntaxEditor_HighlightReferencesClear;
                // The stored delegate is fetched rather than using the lambda just built, so the
                // -= removes the instance added earlier and the += re-adds that same one.
                _highlightEvent.TryGetValue(syntaxEditor, out var highlightHandler);
                _codeAnalysisService.OmnisharpModelUpdated -= highlightHandler;
                _codeAnalysisService.OmnisharpModelUpdated += highlightHandler;
            }
            else if (!settings.HighlightReferences)
            {
                // Turning the feature off clears the tags, unsubscribes the handler and drops both
                // cache entries for this editor.
                RemoveSyntaxEditorFromCache(syntaxEditor);
                syntaxEditor.ViewSelectionChanged -= SyntaxEditor_HighlightReferencesClear;
            }

            // Squiggles are toggled by unregistering or registering the ParseErrorTagger provider
            // on the document's language.
            if (!settings.AreErrorSquigglesVisible)
                syntaxEditor.Document.Language.UnregisterService<CodeDocumentTaggerProvider<ParseErrorTagger>>();
            else if (settings.AreErrorSquigglesVisible)
                syntaxEditor.Document.Language.RegisterService<CodeDocumentTaggerProvider<ParseErrorTagger>>(new CodeDocumentTaggerProvider<ParseErrorTagger>());

            syntaxEditor.Document.AutoConvertTabsToSpaces = settings.AutoConvertTabToSpace;
            syntaxEditor.Document.TabSize = settings.TabSize;
        }

        /// <summary>
        /// Bound to one editor through the closure. The dispatcher call is not awaited, so the
        /// returned task completes as soon as the work is queued. Errors in the queued work are
        /// caught and traced.
        /// </summary>
        private async Task _codeAnalysisService_ModelUpdatedHighlightReferences(object sender, OmnisharpUpdatedEventArgs e, SyntaxEditor syntaxEditor)
        {
            _dispatcherService.InvokeAsync(async () =>
            {
                try
                {
                    // Skip when the update is for another file, or when the editor is no longer
                    // cached because highlighting was turned off. Also skip when the caret is
                    // where it was and the model is unchanged. Example: last offset 120, caret at
                    // 120, HasModelChanged false, so skip; caret at 130, so continue and store
                    // 130.
                    if (!e.DocumentPath.IsPathEqual(syntaxEditor.Document.FileName) ||
                        !_lastPositionUpdatedOmnisharp.TryGetValue(syntaxEditor, out var lastCaretOffset) ||
                        (lastCaretOffset == syntaxEditor.ActiveView.Selection.CaretOffset && !e.HasModelChanged))
                    {
                        return;
                    }

                    // TryUpdate stores the new offset only if the stored value still equals the
                    // one read above.
                    _lastPositionUpdatedOmnisharp.TryUpdate(syntaxEditor, syntaxEditor.ActiveView.Selection.CaretOffset,
                        lastCaretOffset);

                    var wordRange = syntaxEditor.ActiveView.GetCurrentWordTextRange();
                    var document = syntaxEditor.Document;
                    // The word's start offset is turned into a line and character for the
                    // OmniSharp request.
                    var startPosition = syntaxEditor.ActiveView.CurrentSnapshot.OffsetToPosition(wordRange.FirstOffset);
                    var word = syntaxEditor.ActiveView.GetCurrentWordText();
                    // If the caret is not on a word, there is nothing to look up.
                    if (document == null || word.IsNullOrEmpty()) return;
                    // The search is limited to the current file, and the definition is included
                    // among the results.
                    var result = await _omnisharpService.FindUsages(new FindUsagesRequest
                    {
                        FileName = document.FileName,
                        Line = startPosition.Line,
                        Column = startPosition.Character,
                        OnlyThisFile = true,
                        ExcludeDefinition = false,
                        ApplyChangesTogether = true
                    });

                    // With no result or no list of usages, the current highlights are left
                    // untouched.
                    if (result?.QuickFixes == null)
                    {
                        return;
                    }

                    // The tagger is stored in the document's properties under its own type;
                    // without it nothing is highlighted.
                    if (syntaxEditor.Document.Properties.TryGetValue(typeof(HighlightReferencesTagger),
                        out HighlightReferencesTagger tagger))
                    {
                        foreach (var quickFix in result.QuickFixes)
                        {
                            // Each usage's line and column pairs are converted back to offsets to
                            // build a range on the current snapshot, drawn in the current theme.
                            var startTextPosition = new TextPosition(quickFix.Line, quickFix.Column);
                            var endTextPosition = new TextPosition(quickFix.EndLine, quickFix.EndColumn);
                            var textRange = new TextRange(syntaxEditor.ActiveView.PositionToOffset(startTextPosition),
                                syntaxEditor.ActiveView.PositionToOffset(endTextPosition));
                            tagger.HighlightRange(new TextSnapshotRange(syntaxEditor.ActiveView.CurrentSnapshot,
                                textRange), _workflowDesignerInfo.CurrentTheme);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ex.Trace();
                }
            });

        }

        /// <summary>
        /// Any selection or caret change clears the reference highlights. They come back on the
        /// next model update for this file in which the caret has moved or the model has changed.
        /// </summary>
        private void SyntaxEditor_HighlightReferencesClear(object sender, EditorViewSelectionEventArgs e)
        {
            if (!(sender is SyntaxEditor editor)) return;
            if (editor.Document.Properties.TryGetValue(typeof(HighlightReferencesTagger), out HighlightReferencesTagger tagger))
                tagger.Clear();
        }

        /// <summary>
        /// Highlights every occurrence of the selected text in the view.
        /// </summary>
        private void SyntaxEditor_SelectionMatches(object sender, EditorViewSelectionEventArgs e)
        {
            if (!(sender is SyntaxEditor editor) ||
                !editor.Document.Properties.TryGetValue(typeof(HighlightSelectionMatchesTagger), out HighlightSelectionMatchesTagger tagger))
                return;

            // Clearing first means an empty selection also removes the previous matches.
            tagger.Clear();

            // Since the editor compares based on View.Selection.PlainText, we do the same here for word matching.
            if (e.View.Selection.IsZeroLength)
                return;

            // The search is case-insensitive and not whole-word, on trimmed text. Example:
            // selecting " Foo " searches "Foo" and matches "foo" and the start of "FooBar".
            try
            {
                // Build the search options
                var searchOptions = new EditorSearchOptions
                {
                    FindText = e.View.SelectedText.Trim(),
                    PatternProvider = ActiproSoftware.Text.Searching.SearchPatternProviders.Normal,
                    MatchWholeWord = false,
                    MatchCase = false
                };

                // Loop through any results
                var searchResults = e.View.Searcher.FindAll(searchOptions).Results;
                // Each hit's snapshot range is tagged in the current theme's colours.
                foreach (var result in searchResults)
                {
                    // Add each to the tag service.
                    tagger.HighlightRange(result.FindSnapshotRange, _workflowDesignerInfo.CurrentTheme);
                }
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        /// <summary>
        /// Tags are cleared and the handler unsubscribed only when both the tagger and the stored
        /// handler exist. The cache entries are removed in every case, so a later model update for
        /// this editor fails its TryGetValue check and does nothing.
        /// </summary>
        public void RemoveSyntaxEditorFromCache(SyntaxEditor syntaxEditor)
        {
            if (syntaxEditor.Document.Properties.TryGetValue(typeof(HighlightReferencesTagger),
                    out HighlightReferencesTagger tagger) &&
                _highlightEvent.TryGetValue(syntaxEditor, out var @event))
            {
                tagger.Clear();
                _codeAnalysisService.OmnisharpModelUpdated -= @event;
            }
            _highlightEvent.TryRemove(syntaxEditor, out _);
            _lastPositionUpdatedOmnisharp.TryRemove(syntaxEditor, out _);
        }
    }
}
