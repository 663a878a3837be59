/*
 * Editor helpers for coded workflows: collect the using directives from the top of a file, apply
 * line/column text changes to an Actipro document or view, convert positions in plain text into
 * offsets, test whether a selection overlaps a quick fix, recognize paths that are not project
 * source, and schedule a delayed reparse. Both change-applying methods end with
 * DelayParseDocument, so the parser runs again about two seconds after the edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Extensions;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities
{
    internal static class CodedWorkflowsProjectUtilities
    {
        /// <summary>
        /// Wait in milliseconds before the document is parsed again after a quick fix is applied.
        /// </summary>
        private const int DelayAfterReparseAfterQuickFix = 2000;

        /// <summary>
        /// Lines are read until the first non-empty line that does not start with "using"; blank
        /// lines are skipped. The collected lines are joined without separators and parsed with
        /// Roslyn, and each directive's text is added to the set, which removes duplicates.
        /// </summary>
        public static void ReadUsingsLine(string path, HashSet<string> hashSet)
        {
            string line = null;
            var sb = new StringBuilder();

            using (var fileStream = File.OpenRead(path))
            using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
            {
                while ((line=streamReader.ReadLine()) != null)
                {
                    if (line.TrimStart().StartsWith("using"))
                    { 
                        sb.Append(line);

                    }
                    else if (!String.IsNullOrEmpty(line))
                        break;
                }

                var usings = CSharpSyntaxTree.ParseText(sb.ToString(), new CSharpParseOptions(LanguageVersion.Preview)).
                    GetCompilationUnitRoot().Usings.Select(x => x.ToString());
                hashSet.UnionWith(usings);
                
            }
        }
        /// <summary>
        /// All changes go into one Replace change and are applied together. Their offsets are
        /// computed from the current snapshot before the edit, so every position refers to the text
        /// as it was before any of these changes. A null document is ignored.
        /// </summary>
        public static void ApplyChangesToDocument(this IEditorDocument document, List<TextChange> changes)
        {
            if (document != null)
            {
                var change = document.CreateTextChange(TextChangeTypes.Replace, null);

                foreach (var textChange in changes)
                {
                    var startOffset = document.CurrentSnapshot.PositionToOffset(new TextPosition(textChange.StartLine, textChange.StartColumn));
                    var endOffset = document.CurrentSnapshot.PositionToOffset(new TextPosition(textChange.EndLine, textChange.EndColumn));

                    change.ReplaceText(new TextRange(startOffset, endOffset), textChange.NewText);
                }
                change.Apply();
                
                DelayParseDocument(document, DelayAfterReparseAfterQuickFix);
            }
        }

        /// <summary>
        /// Each change is applied at once, so every later change's positions are resolved against
        /// the text that the earlier changes have already modified.
        /// </summary>
        public static void ApplyChangesToView(SyntaxEditor view, List<TextChange> changes)
        {
            if (view?.Document != null)
            {
                var document = view.Document;
                var caretOffset = view.ActiveView.Selection.CaretOffset;

                foreach (var textChange in changes)
                {
                    var startOffset = document.CurrentSnapshot.PositionToOffset(new TextPosition(textChange.StartLine, textChange.StartColumn));
                    var endOffset = document.CurrentSnapshot.PositionToOffset(new TextPosition(textChange.EndLine, textChange.EndColumn));

                    // Only a change that ends before the caret moves it, by the change in length.
                    // For example, with the caret at 50, replacing offsets 10 to 14 (4 characters)
                    // with 6 characters moves the caret to 52.
                    if (endOffset < caretOffset)
                    {
                        caretOffset += textChange.NewText.Length - (endOffset - startOffset);
                    }

                    document.ReplaceText(TextChangeTypes.Replace, new TextRange(startOffset, endOffset), textChange.NewText);
                }

                view.ActiveView.Selection.CaretOffset = caretOffset;

                DelayParseDocument(document, DelayAfterReparseAfterQuickFix);
            }
        }
        public static (int start, int end) OffsetFromChange(string text, int line, int column, int endLine, int endColumn)
        {
            var lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            var start = lines.Take(line).Sum(x => x.Length + Environment.NewLine.Length) + column;
            var stop = lines.Take(endLine).Sum(x => x.Length + Environment.NewLine.Length) + endColumn;
            return (start, stop);
        }


        public static bool Overlap(TextSnapshotRange range, QuickFix quickFix)
        {
            // Ranges on lines that do not share any line with the fix are rejected first.
            if (range.StartLine.Index > quickFix.EndLine || range.EndLine.Index < quickFix.Line)
            {
                return false;
            }
            return OverlapSameLine(range, quickFix);
        }

        /// <summary>
        /// After the line test, only columns are compared. The inequalities are strict, so a range
        /// that merely touches the fix does not overlap it.
        /// </summary>
        private static bool OverlapSameLine(TextSnapshotRange range, QuickFix quickFix)
            => range.StartPosition.Character < quickFix.EndColumn && quickFix.Column < range.EndPosition.Character;

        /// <summary>
        /// A file that is not the project's own source: a type's source given by the language server
        /// ("$metadata$" paths and the sources it saved for them) or a file of a NuGet package.
        /// </summary>
        public static bool IsSourceLink(this string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            // A path matches when it starts with "$metadata$", when it starts with the
            // saved-sources folder (ignoring case), or when any folder in it is ".nuget".
            return filePath.StartsWith("$metadata$")
                || filePath.StartsWith(Constants.OmnisharpSourceSymbols, StringComparison.OrdinalIgnoreCase)
                || filePath.Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                    .Any(folder => folder.Equals(".nuget", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns at once. A thread-pool task waits for the delay and then queues a parse request
        /// on the document.
        /// </summary>
        public static void DelayParseDocument(IEditorDocument document, int milliseconds = 2000)
        {
            Task.Run(async () =>
            {
                var delayTask = Task.Delay(milliseconds);

                await delayTask.ContinueWith(task =>
                {
                    document.QueueParseRequest();
                });
            });
        }
    }
}
