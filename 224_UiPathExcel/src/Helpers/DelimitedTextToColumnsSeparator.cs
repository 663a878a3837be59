/*
 * Splits the text of a source range into columns with Excel's delimited parsing. The delimiter
 * flags, the custom character, the handling of consecutive delimiters and the text qualifier are
 * all fixed at construction.
 */
using System;
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Helpers
{
    internal class DelimitedTextToColumnsSeparator : ITextToColumnsSeparator
    {
        /// <summary>
        /// A flags value; each flag that is present turns on the matching Excel delimiter switch.
        /// </summary>
        private readonly TextToColumnsDelimiters _delimiters;
        /// <summary>
        /// Passed as OtherChar when set; a null value passes null.
        /// </summary>
        private readonly char? _otherSeparator;
        private readonly bool _consecutiveSeparatorsAsOne;
        private readonly TextToColumnsTextQualifier _textQualifier;

        internal DelimitedTextToColumnsSeparator(TextToColumnsDelimiters delimiters, char? otherSeparator, bool consecutiveSeparatorsAsOne, TextToColumnsTextQualifier textQualifier)
        {
            _delimiters = delimiters;
            _otherSeparator = otherSeparator;
            _consecutiveSeparatorsAsOne = consecutiveSeparatorsAsOne;
            _textQualifier = textQualifier;
        }

        public void SplitTextToColumns(Range source, Range destination)
        {
            // The qualifier is cast directly to XlTextQualifier, so TextToColumnsTextQualifier
            // values must match Excel's numerically. The Other switch follows the Other flag
            // alone, whether or not _otherSeparator is set.
            source.TextToColumns(
                Destination: destination,
                DataType: XlTextParsingType.xlDelimited,
                TextQualifier: (XlTextQualifier)_textQualifier,
                ConsecutiveDelimiter: _consecutiveSeparatorsAsOne,
                Tab: _delimiters.HasFlag(TextToColumnsDelimiters.Tab),
                Semicolon: _delimiters.HasFlag(TextToColumnsDelimiters.Semicolon),
                Comma: _delimiters.HasFlag(TextToColumnsDelimiters.Comma),
                Space: _delimiters.HasFlag(TextToColumnsDelimiters.Space),
                Other: _delimiters.HasFlag(TextToColumnsDelimiters.Other),
                OtherChar: _otherSeparator?.ToString(),
                FieldInfo: System.Type.Missing,
                DecimalSeparator: System.Type.Missing,
                ThousandsSeparator: System.Type.Missing,
                TrailingMinusNumbers: System.Type.Missing);
        }
    }
}
