/*
 * Holds text-to-columns settings and, through GetSeparator, builds the separator object that
 * matches the parsing type.
 */
using System;

namespace UiPath.Excel.Helpers
{
    internal class TextToColumnsSeparatorFactory
    {
        private readonly TextToColumnsParsingType _parsingType;
        private readonly TextToColumnsDelimiters _delimiters;
        /// <summary>
        /// Width of each column, used only for fixed-width parsing.
        /// </summary>
        private readonly int _numberOfCharactersPerColumn;
        private readonly char? _otherSeparator;
        private readonly bool _consecutiveSeparatorsAsOne;
        private readonly TextToColumnsTextQualifier _textQualifier;

        internal TextToColumnsSeparatorFactory(
            TextToColumnsParsingType parsingType,
            TextToColumnsDelimiters delimiters,
            char? otherSeparator,
            bool consecutiveSeparatorsAsOne,
            TextToColumnsTextQualifier textQualifier,
            int numberOfCharactersPerColumn)
        {
            _parsingType = parsingType;
            _delimiters = delimiters;
            _numberOfCharactersPerColumn = numberOfCharactersPerColumn;
            _otherSeparator = otherSeparator;
            _consecutiveSeparatorsAsOne = consecutiveSeparatorsAsOne;
            _textQualifier = textQualifier;
        }

        /// <summary>
        /// Delimited uses the delimiter flags, the optional extra separator, the
        /// consecutive-separator flag and the text qualifier. FixedWidth uses only the characters
        /// per column. Any other parsing type value throws ArgumentException naming it.
        /// </summary>
        internal ITextToColumnsSeparator GetSeparator()
        {
            switch (_parsingType)
            {
                case TextToColumnsParsingType.Delimited:
                    return new DelimitedTextToColumnsSeparator(_delimiters, _otherSeparator, _consecutiveSeparatorsAsOne, _textQualifier);
                case TextToColumnsParsingType.FixedWidth:
                    return new FixedWidthTextToColumnsSeparator(_numberOfCharactersPerColumn);
                default:
                    throw new ArgumentException($"Separator type {_parsingType} is not supported.");
            }
        }
    }
}
