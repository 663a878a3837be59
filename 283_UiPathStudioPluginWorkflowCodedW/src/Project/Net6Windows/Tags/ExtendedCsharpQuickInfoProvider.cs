/*
 * Extends the C# quick-info popup with its own session. In read-only documents it shows the cached
 * type of the hovered text. In editable documents it shows the analysis issues that overlap the
 * hovered range, after the base provider's own tooltip text. To get that text, the base request is
 * run with _collectInlinesFlag set. The overridden OnSessionOpening then copies the base session's
 * inlines into _inlines and returns false, so the base popup does not open by itself. If there is
 * no file name, no editor document, no initialization range or no content, the request falls back
 * to the base provider.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using UiPath.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Commands;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Providers;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Tags
{
    [ExcludeFromCodeCoverage]
    internal class ExtendedCSharpQuickInfoProvider : CSharpQuickInfoProvider
    {
        private readonly ICodeAnalysisService _codeAnalysisService;
        private CustomQuickInfoSession _infoSession;
        private readonly ILocalsCacheProjectEndpoint _localsCacheProjectEndpoint;
        /// <summary>
        /// Inlines taken from the base provider's session, filled only while _collectInlinesFlag is
        /// set.
        /// </summary>
        private List<Inline> _inlines;
        private bool _collectInlinesFlag;
        public ExtendedCSharpQuickInfoProvider(ICodeAnalysisService codeAnalysisService, ILocalsCacheProjectEndpoint localsCacheProjectEndpoint)
        {
            _codeAnalysisService = codeAnalysisService;
            _localsCacheProjectEndpoint = localsCacheProjectEndpoint;
            _infoSession = new CustomQuickInfoSession();
        }

        public void CloseOpenSeesion()
        {
            if (_infoSession != null && _infoSession.IsOpen)
            {
                _infoSession.Close(false);
            }
        }

        protected override bool RequestSession(IEditorView view, object context)
        {
            var path = view.CurrentSnapshot.Document.FileName;
            // A fresh session is created for each request, so content from an earlier hover is
            // never reused.
            _infoSession = new CustomQuickInfoSession();
            if (path == null)
            {
                return base.RequestSession(view, context);
            }

            var contextDotNet = context as IDotNetContext;

            if (!(view.CurrentSnapshot.Document is IEditorDocument currentDocument))
            {
                return base.RequestSession(view, context);
            }

            if (contextDotNet == null || !contextDotNet.InitializationSnapshotRange.HasValue)
            {
                return base.RequestSession(view, context);
            }

            // Read-only documents get the smaller box: 260 by 60, against 460 by 260 when
            // editable.
            var container = CreateTextBlock(currentDocument.IsReadOnly);
            var span = new Span();
            var textRange = contextDotNet.InitializationSnapshotRange.Value;
            var contextObject = contextDotNet.InitializationSnapshotRange.Value.Text;

            if (currentDocument.IsReadOnly)
            {
                // The hovered text and the file name are looked up in the locals cache. On a miss,
                // false is returned with no popup and no fallback to the base provider.
                if (_localsCacheProjectEndpoint.TryGetValue(contextObject, view.CurrentSnapshot.Document.FileName, out var type))
                {
                    span.Inlines.Add(contextObject);
                    span.Inlines.Add(new TabItem());
                    span.Inlines.Add(type);
                    container.Inlines.Add(span);
                    _infoSession.Content = container;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                // Content is set only when issues overlap the range, so a hover without issues
                // leaves Content null and falls through to the base request below.
                AddAllIssuesToContainer(view, contextDotNet, container, span);
            }

            // For a CustomQuickInfoSession, OnSessionOpening always returns true, so the outcome
            // depends on whether content was set. Its clearing of _inlines happens after they were
            // already copied into the container.
            if (OnSessionOpening(_infoSession) && _infoSession.Content != null)
            {
                if (!CanTrackPointerInput)
                {
                    view.Scroller.ScrollToCaret();
                }

                // Any session still open is closed before it is opened again for the new range.
                if (_infoSession.IsOpen)
                {
                    _infoSession.Close(false);
                }

                _infoSession.Open(view, textRange);
                return true;
            }

            return base.RequestSession(view, context);
        }

        protected override bool OnSessionOpening(IQuickInfoSession session)
        {
            if (session is CustomQuickInfoSession)
            {
                _inlines?.Clear();
                return true;
            }

            // Outside a collecting call, base sessions open normally.
            if (session.Content == null || !_collectInlinesFlag)
            {
                return true;
            }

            // The inlines of the base tooltip's first Span are copied out. Returning false keeps
            // that base session from showing alongside the custom one.
            _inlines = (((session.Content as TextBlock).Inlines.FirstInline as Span).Inlines).ToList();
            return false;
        }

        private void AddAllIssuesToContainer(IEditorView view, IDotNetContext context, TextBlock textBlock, Span container)
        {
            var path = view.CurrentSnapshot.Document.FileName;
            var issues = _codeAnalysisService.Model.QueryQuickFixes(path);
            var textRangeContext = context.InitializationSnapshotRange.Value;
            // Only issues that overlap the hovered range are kept.
            var issuesInCurrentRange = issues.Where(x => CodedWorkflowsProjectUtilities.Overlap(textRangeContext, x)).ToArray();
            if (issuesInCurrentRange.Any())
            {
                CollectInlinesFromBaseSession(view, context);
                _infoSession.Content = textBlock;
                // When the base tooltip had content, it comes first, followed by a blank line
                // before the issues.
                if (_inlines != null && _inlines.Count > 0)
                {
                    container.Inlines.AddRange(_inlines);
                    container.Inlines.Add(new LineBreak());
                    container.Inlines.Add(new LineBreak());
                }

                AddIssues(container, issuesInCurrentRange, _infoSession, view.SyntaxEditor, textRangeContext);
                textBlock.Inlines.Add(container);
            }
        }

        private void AddIssues(Span container, IEnumerable<QuickFix> issues, CustomQuickInfoSession popupSession, SyntaxEditor syntaxEditor, TextSnapshotRange textSnapshotRange)
        {
            issues.ForEach(x =>
            {
                // Each issue shows as its Id linked to its documentation, followed by its text and
                // a line break.
                var link = new Hyperlink(new Run(x.Id + ": "))
                {
                    NavigateUri = new Uri(x.GetDocumentationLink()),
                    IsEnabled = true
                };
                link.RequestNavigate += (s, e) =>
                {
                    // The link is opened through the shell, so the system's default handler for
                    // the URI handles it.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Uri.ToString())
                    {
                        UseShellExecute = true
                    });
                };
                container.Inlines.Add(link);
                container.Inlines.Add(new Run(x.Text));
                container.Inlines.Add(new LineBreak());
            });
            // Removes the line break that follows the last issue.
            if (container.Inlines.LastInline != null) container.Inlines.Remove(container.Inlines.LastInline);
            if (container.Inlines.Count > 0)
            {
                container.Inlines.Add(new LineBreak());
                container.Inlines.Add(new LineBreak());
                var commandLink = new Hyperlink(new Run(strings.CodeAnalysis_ShowPotentialFixes));
                // On click, the editor's actions-and-refactoring command binding is looked up and
                // pointed at the hovered range. The command is then run on the active view and the
                // popup closes. If no such binding exists, the click does nothing.
                commandLink.PreviewMouseLeftButtonDown +=
                    (s, e) =>
                    {
                        var commandBinding = syntaxEditor.CommandBindings
                            .OfType<CommandBinding>()
                            .Where(x => x.Command is OpenActionsAndRefactoringCommand)
                            .FirstOrDefault();
                        if (commandBinding != null)
                        {
                            var command = commandBinding.Command as OpenActionsAndRefactoringCommand;
                            command.SetCustomSnapshotRange(textSnapshotRange);
                            command.Execute(syntaxEditor.ActiveView);
                            popupSession.Close(false);
                        }
                    };
                container.Inlines.Add(commandLink);
            }
        }

        private static TextBlock CreateTextBlock(bool isDebugging)
        {
            // The parameter receives the document's read-only state, so a read-only type tooltip
            // is kept smaller than an editable issue list.
            var width = isDebugging ? 260 : 460;
            var height = isDebugging ? 60 : 260;
            return new TextBlock
            {
                FontSize = 10,
                TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.WordEllipsis,
                MaxWidth = width,
                MaxHeight = height
            };
        }

        private void CollectInlinesFromBaseSession(IEditorView view, object context)
        {
            // The flag is set only for this nested base request, so OnSessionOpening captures
            // inlines only from that call.
            _collectInlinesFlag = true;
            base.RequestSession(view, context);
            _collectInlinesFlag = false;
        }
    }
}
