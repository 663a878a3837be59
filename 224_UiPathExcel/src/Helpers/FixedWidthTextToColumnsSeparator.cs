/*
 * Splits the text of a source range into fixed-width columns of equal width through Excel's
 * TextToColumns, describing the break points in a FieldInfo array of start positions.
 */
using Microsoft.Office.Interop.Excel;

namespace UiPath.Excel.Helpers
{
    internal class FixedWidthTextToColumnsSeparator : ITextToColumnsSeparator
    {
        private readonly int _numberOfCharactersPerColumn;
        /// <summary>
        /// The number of rows in the FieldInfo array, which caps how many break points are
        /// supplied.
        /// </summary>
        private readonly int MaxNumberOfColumns = 100;

        internal FixedWidthTextToColumnsSeparator(int numberOfCharactersPerColumn)
        {
            _numberOfCharactersPerColumn = numberOfCharactersPerColumn;
        }
        public void SplitTextToColumns(Range source, Range destination)
        {
            var splittingIndex = BuildSplittingIndex();
            source.TextToColumns(
                Destination: destination,
                DataType: XlTextParsingType.xlFixedWidth,
                TextQualifier: XlTextQualifier.xlTextQualifierDoubleQuote,
                ConsecutiveDelimiter: System.Type.Missing,
                Tab: System.Type.Missing,
                Semicolon: System.Type.Missing,
                Comma: System.Type.Missing,
                Space: System.Type.Missing,
                Other:System.Type.Missing,
                OtherChar:System.Type.Missing,
                FieldInfo:splittingIndex,
                DecimalSeparator:System.Type.Missing,
                ThousandsSeparator:System.Type.Missing,
                TrailingMinusNumbers:System.Type.Missing);
        }

        /// <summary>
        /// Row i holds the start position i times the width and a column format of 1. Example: a
        /// width of 5 gives starts 0, 5, 10 … 495 across 100 rows; a width of 0 puts every start at
        /// 0.
        /// </summary>
        private int[,] BuildSplittingIndex()
        {
            var fixedLengthSplitIndex = new int[MaxNumberOfColumns, 2];
            for (int i = 0; i < MaxNumberOfColumns; i++)
            {
                fixedLengthSplitIndex[i, 0] = i * _numberOfCharactersPerColumn;
                fixedLengthSplitIndex[i, 1] = 1;
            }
            return fixedLengthSplitIndex;
        }
    }
}
