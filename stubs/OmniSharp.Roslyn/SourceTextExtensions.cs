// Stand-in for the language server's text helpers (OmniSharp.Roslyn, not served here).
using Microsoft.CodeAnalysis.Text;

namespace OmniSharp.Extensions
{
    public static class SourceTextExtensions
    {
        /// <summary>
        /// The position of a zero-based line and column.
        /// </summary>
        public static int GetPositionFromLineAndOffset(this SourceText text, int lineNumber, int offset) =>
            text.Lines[lineNumber].Start + offset;
    }
}
