/*
 * Two ways of splitting the text in an Excel source range into columns at a destination range,
 * both through the interop Range.TextToColumns call. The fixed-width splitter builds a field-info
 * table of column start positions spaced by a constant character count. The delimited splitter
 * maps its delimiter flags, optional custom separator, run-collapsing option and text qualifier
 * onto the matching TextToColumns arguments.
 */
using System;
using UiPath.Excel.Contract;
namespace UiPath.Excel
{
    using Excel = Microsoft.Office.Interop.Excel;

    internal class FixedWidthTextToColumnsSeparator : ITextToColumnsSeparatorInternal
    {
        private readonly int _numberOfCharactersPerColumn;
        /// <summary>
        /// Row count of the field-info table, so at most 100 column start positions are passed to
        /// Excel.
        /// </summary>
        private readonly int MaxNumberOfColumns = 100;

        internal FixedWidthTextToColumnsSeparator(int numberOfCharactersPerColumn)
        {
            _numberOfCharactersPerColumn = numberOfCharactersPerColumn;
        }

        public void SplitTextToColumns(Excel.Range source, Excel.Range destination)
        {
            // The table is built on each call and passed as the FieldInfo argument.
            var fieldInfo = BuildSplittingIndex();

            // Double quote is the text qualifier, and each Type.Missing argument leaves that
            // option to Excel's default.
            source.TextToColumns(destination, Excel.XlTextParsingType.xlFixedWidth, Excel.XlTextQualifier.xlTextQualifierDoubleQuote,
                Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, fieldInfo, Type.Missing, Type.Missing, Type.Missing);
        }

        private int[,] BuildSplittingIndex()
        {
            int[,] fieldInfo = new int[MaxNumberOfColumns, 2];
            for (int i = 0; i < MaxNumberOfColumns; i++)
            {
                // Start offset of column i. With 5 characters per column the rows hold 0, 5, 10
                // and so on up to 495.
                fieldInfo[i, 0] = i * _numberOfCharactersPerColumn;
                // Second entry is the column data type; 1 is the general format.
                fieldInfo[i, 1] = 1;
            }
            return fieldInfo;
        }
    }

    internal class DelimitedTextToColumnsSeparator : ITextToColumnsSeparatorInternal
    {
        private readonly TextToColumnsDelimiters _delimiters;
        private readonly char? _otherSeparator;
        private readonly bool _consecutiveSeparatorsAsOne;
        private readonly TextToColumnsTextQualifier _textQualifier;

        internal DelimitedTextToColumnsSeparator(TextToColumnsDelimiters delimiters, char? otherSeparator,
            bool consecutiveSeparatorsAsOne, TextToColumnsTextQualifier textQualifier)
        {
            _delimiters = delimiters;
            _otherSeparator = otherSeparator;
            _consecutiveSeparatorsAsOne = consecutiveSeparatorsAsOne;
            _textQualifier = textQualifier;
        }
        public void SplitTextToColumns(Excel.Range source, Excel.Range destination)
        {
            // Each delimiter flag becomes its own boolean argument. When no custom separator is
            // set, the Other character argument is null.
            source.TextToColumns(destination,
                  Excel.XlTextParsingType.xlDelimited,
                  (Excel.XlTextQualifier)_textQualifier,
                  _consecutiveSeparatorsAsOne,
                  _delimiters.HasFlag(TextToColumnsDelimiters.Tab),
                  _delimiters.HasFlag(TextToColumnsDelimiters.Semicolon),
                  _delimiters.HasFlag(TextToColumnsDelimiters.Comma),
                  _delimiters.HasFlag(TextToColumnsDelimiters.Space),
                  _delimiters.HasFlag(TextToColumnsDelimiters.Other),
                  _otherSeparator?.ToString(),
                  Type.Missing,
                  Type.Missing,
                  Type.Missing,
                  Type.Missing);
        }
    }
}
