using System;
using System.Text.RegularExpressions;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Autocomplete
{
    /// <summary>
    /// Reads what a completion session completes from the expression typed before the caret:
    /// the workbook variable, and the sheet member with its cell or sheet argument when the
    /// variable is followed by one, e.g. <c>Excel.Sheet("Data").</c> gives ("Excel", "Sheet",
    /// "Data") and <c>Excel.</c> gives ("Excel", null, null).
    /// </summary>
    public static class CompletionSessionHelper
    {
        private static readonly Regex s_memberAccessBeforeCaret = new Regex(
            @"(?<variable>[A-Za-z_]\w*)(?:\.(?<member>[A-Za-z_]\w*)\(\s*""(?<argument>[^""]*)""\s*\))?\.\w*$",
            RegexOptions.Compiled);

        /// <summary>
        /// False when the session has no view or the text before the caret ends in no member
        /// access of a variable; the outputs are then null.
        /// </summary>
        public static bool TryExtractCompletionData(this ICompletionSession session, out string selectedFile,
            out string selectedSheet, out string inputCellReference)
        {
            var view = session?.View;
            var text = view?.CurrentSnapshot?.Text;
            if (text == null)
            {
                selectedFile = selectedSheet = inputCellReference = null;
                return false;
            }

            var caretOffset = Math.Max(0, Math.Min(view.Selection?.CaretOffset ?? text.Length, text.Length));
            return TryExtractCompletionData(text.Substring(0, caretOffset), out selectedFile, out selectedSheet, out inputCellReference);
        }

        /// <summary>
        /// Reads the last line of <paramref name="textBeforeCaret"/>; see the class summary.
        /// </summary>
        public static bool TryExtractCompletionData(string textBeforeCaret, out string selectedFile,
            out string selectedSheet, out string inputCellReference)
        {
            selectedFile = selectedSheet = inputCellReference = null;
            if (string.IsNullOrEmpty(textBeforeCaret))
            {
                return false;
            }

            var lineStart = textBeforeCaret.LastIndexOf('\n') + 1;
            var match = s_memberAccessBeforeCaret.Match(textBeforeCaret.Substring(lineStart));
            if (!match.Success)
            {
                return false;
            }

            selectedFile = match.Groups["variable"].Value;
            if (match.Groups["member"].Success)
            {
                selectedSheet = match.Groups["member"].Value;
                inputCellReference = match.Groups["argument"].Value;
            }

            return true;
        }
    }
}
