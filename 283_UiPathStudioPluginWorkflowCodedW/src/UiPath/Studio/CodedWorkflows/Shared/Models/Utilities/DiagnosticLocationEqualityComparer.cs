/*
 * Treats two diagnostics as the same when their start and end positions, Id and Text all match;
 * FileName and LogLevel are not compared, so identical diagnostics from different files are equal.
 * Both arguments are dereferenced, so a null argument throws. The hash XORs the same fields, which
 * keeps it consistent with Equals.
 */
using System.Collections.Generic;
using OmniSharp.Models.Diagnostics;

namespace UiPath.Studio.CodedWorkflows.Shared.Models.Utilities
{
    public class DiagnosticLocationEqualityComparer : IEqualityComparer<DiagnosticLocation>
    {
        public bool Equals(DiagnosticLocation x, DiagnosticLocation y)
        {
            // Id and Text use string ==, which is ordinal and handles nulls.
            return x.Line == y.Line
                   && x.EndLine == y.EndLine
                   && x.Column == y.Column
                   && x.EndColumn == y.EndColumn
                   && x.Id == y.Id
                   && x.Text == y.Text;
        }

        /// <summary>
        /// Combines the same fields that Equals compares; a null Id or Text hashes as zero.
        /// </summary>
        public int GetHashCode(DiagnosticLocation obj)
        {
            return obj.Line.GetHashCode() ^
                   obj.EndLine.GetHashCode() ^
                   obj.Column.GetHashCode() ^
                   obj.EndColumn.GetHashCode() ^
                   (obj.Id?.GetHashCode() ?? 0) ^
                   (obj.Text?.GetHashCode() ?? 0);
        }
    }
}
