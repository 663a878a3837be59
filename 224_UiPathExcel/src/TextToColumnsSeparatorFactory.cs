/*
 * Stores text-to-columns settings and builds a separator object that matches the chosen parsing
 * type. Delimited parsing uses the delimiter set, the extra separator, the consecutive-separator
 * flag and the text qualifier, while fixed-width parsing uses only the per-column character count.
 * Each call to GetSeparator creates a new separator instance.
 */
using System;
using UiPath.Excel.Contract;
using UiPath.Excel.Helpers;

namespace UiPath.Excel
{
    internal class TextToColumnsSeparatorFactory
    {
        private readonly TextToColumnsParsingType _parsingType;

        private readonly TextToColumnsDelimiters _delimiters;

        /// <summary>
        /// Read only for fixed-width parsing and ignored in delimited mode.
        /// </summary>
        private readonly int _numberOfCharactersPerColumn;

        /// <summary>
        /// Nullable, so a caller can leave the extra separator character unset.
        /// </summary>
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

        internal ITextToColumnsSeparator GetSeparator()
        {
            switch (_parsingType)
            {
                case TextToColumnsParsingType.Delimited:
                    return new DelimitedTextToColumnsSeparator(
                        _delimiters,
                        _otherSeparator,
                        _consecutiveSeparatorsAsOne,
                        _textQualifier);

                case TextToColumnsParsingType.FixedWidth:
                    return new FixedWidthTextToColumnsSeparator(_numberOfCharactersPerColumn);

                default:
                    // Any other parsing type value, including an undefined integer cast to the
                    // enum, throws here instead of returning a separator.
                    throw new ArgumentException($"Separator type {_parsingType} is not supported.");
            }
        }
    }
}
