#nullable disable
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    /// <summary>One edit of a file in the server's answers: the zero-based span it replaces and the new text.</summary>
    internal class TextChange
    {
        public string NewText { get; set; }
        public int StartLine { get; set; }
        public int StartColumn { get; set; }
        public int EndLine { get; set; }
        public int EndColumn { get; set; }
    }

    /// <summary>
    /// One place in a file that the server reports: a diagnostic of a code check (its rule id and log level)
    /// or a reference or implementation found. Lines and columns are zero-based.
    /// </summary>
    public class QuickFix
    {
        public string FileName { get; set; }
        public int Line { get; set; }
        public int Column { get; set; }
        public int EndLine { get; set; }
        public int EndColumn { get; set; }
        public string Text { get; set; }
        public string Id { get; set; }
        public string LogLevel { get; set; }

        public override string ToString() => $"{Id} ({Line}:{Column}-{EndLine}:{EndColumn}) {Text}";
    }

    /// <summary>One error item of an ErrorResponse.</summary>
    internal class Error
    {
        public string Message { get; set; }
        public string FileName { get; set; }
        public int Line { get; set; }
        public int Column { get; set; }
    }

    /// <summary>One completion item of the server's completion answer, as resolve and after-insertion send it back.</summary>
    internal class OmnisharpCompletionItem
    {
        public string Label { get; set; }
        public int Kind { get; set; }
        public IReadOnlyList<CompletionItemTag> Tags { get; set; }
        public string Detail { get; set; }
        public string Documentation { get; set; }
        public bool Preselect { get; set; }
        public string SortText { get; set; }
        public string FilterText { get; set; }
        public InsertTextFormat? InsertTextFormat { get; set; }
        public LinePositionSpanTextChange TextEdit { get; set; }
        public IReadOnlyList<char> CommitCharacters { get; set; }
        public IReadOnlyList<LinePositionSpanTextChange> AdditionalTextEdits { get; set; }
        public bool HasAfterInsertStep { get; set; }
        public long Data { get; set; }
    }
}
