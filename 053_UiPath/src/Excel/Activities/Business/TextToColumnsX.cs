/*
 * Splits the text of a source range into several columns at a destination on the same worksheet,
 * either by delimiters or by a fixed character width. Design-time validation in CacheMetadata
 * catches missing option values. At run time, ExecuteAsync folds the boolean delimiter options
 * into one flags value and passes it to CheckParameters. That step validates both ranges and, for
 * delimited parsing, works out the final delimiter flags and separator character.
 * TextToColumnsInternal then hands everything to the workbook through a separator built by
 * TextToColumnsSeparatorFactory, running on a worker task.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class TextToColumnsX : ExcelBusinessActivity
    {
        /// <summary>
        /// The source range to be split.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.TextToColumnsX_SourceRangeDisplayName))]
        [RequiredArgument]
        public InArgument<IWellDefinedReadRangeRef> SourceRange { get; set; }

        /// <summary>
        /// The destination range where the split text is inserted.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.TextToColumnsX_DestinationRangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> DestinationRange { get; set; }

        /// <summary>
        /// Specifies the way to split the text.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.ParsingType))]
        [RequiredArgument]
        public TextToColumnsParsingType ParsingType { get; set; } = TextToColumnsParsingType.Delimited;

        /// <summary>
        /// The number of characters to be split by column when ParsingType is set to FixedWidth.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.NumberOfCharactersPerColumn))]
        public InArgument<int> NumberOfCharactersPerColumn { get; set; }

        /// <summary>
        /// Indicates if the text must be split by the <b>Tab</b> delimiter.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.SplitByTabs))]
        public bool SplitByTabs { get; set; } = true;

        /// <summary>
        /// Indicates if the text must be split by the <b>Semicolon(;)</b> delimiter.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.SplitBySemicolon))]
        public bool SplitBySemicolon { get; set; } = true;

        /// <summary>
        /// Indicates if the text must be split by the <b>Comma(,)</b> delimiter.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.SplitByComma))]
        public bool SplitByComma { get; set; } = true;

        /// <summary>
        /// Indicates if the text must be split by the <b>Space( )</b> delimiter.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.SplitBySpace))]
        public bool SplitBySpace { get; set; } = true;

        /// <summary>
        /// Whether or not the text must be split by a line break <b>\n</b> delimiter.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.TextToColumns_SplitByNewLine))]
        public bool SplitByLineBreak { get; set; }

        /// <summary>
        /// Set the desired user defined character for splitting.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.SplitByOther))]
        public bool SplitByOther { get; set; }

        /// <summary>
        /// Indicates if the delimiters include consecutive delimiters as one.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.ConsecutiveOperatorsAsOneDisplayName))]
        public bool ConsecutiveOperatorsAsOne { get; set; } = true;

        /// <summary>
        /// The other character to split by.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.TextToColumnsX_OtherDelimiter))]
        public char? OtherSeparator { get; set; }

        /// <summary>
        /// The character that surrounds text.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.TextToColumnsX_TextQualifier_DisplayName))]
        public TextToColumnsTextQualifier TextQualifier { get; set; } = TextToColumnsTextQualifier.None;

        /// <inheritdoc />
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Fixed-width parsing needs a width, so a missing expression is an error. A literal 0
            // still counts as set.
            if (ParsingType == TextToColumnsParsingType.FixedWidth)
            {
                if (NumberOfCharactersPerColumn?.Expression is null)
                {
                    metadata.AddValidationError(Resources.SpecifyNumberOfCharacters);
                }
            }

            // Choosing the Other delimiter in delimited mode means a separator character must be
            // given.
            if (ParsingType == TextToColumnsParsingType.Delimited && SplitByOther == true)
            {
                if (OtherSeparator is null)
                {
                    metadata.AddValidationError(Resources.SpecifyOtherSeparator);
                }
            }

            // Line break and Other are exclusive, because both are carried through the single
            // Other flag and one separator character (see GetDelimiterAndOtherCharacter).
            if (SplitByLineBreak && SplitByOther)
            {
                metadata.AddValidationError(Resources.TextToColumnsX_CannotUserOtherAndNewLine);
            }
        }

        /// <inheritdoc/>
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, System.Threading.CancellationToken cancellationToken)
        {
            var sourceRange = SourceRange.Get(context);
            var destRange = DestinationRange.Get(context);
            // Read even for delimited parsing, where it simply travels unused through to the
            // separator factory.
            var numberOfCharactersPerColumn = NumberOfCharactersPerColumn.Get(context);

            var userSpecifiedDelimiters = GetUserSpecifiedDelimiters();
            // Validation runs on the activity thread before any work is queued, so bad ranges fail
            // before the worker task starts.
            CheckParameters(sourceRange, destRange, ParsingType, userSpecifiedDelimiters, OtherSeparator, SplitByLineBreak,
                out var updatedDelimitersAndSeparator);

            await Task.Run(() =>
            {
                TextToColumnsInternal(sourceRange, destRange, ParsingType, numberOfCharactersPerColumn,
                    updatedDelimitersAndSeparator.delimiters,
                    updatedDelimitersAndSeparator.separator,
                    TextQualifier,
                    ConsecutiveOperatorsAsOne);
            }, cancellationToken);

            // Nothing to write back on resume; the activity has no output arguments.
            return _ => { };
        }

        internal static void CheckParameters(IWellDefinedReadRangeRef sourceRange, IReadWriteRangeRef destRange,
            TextToColumnsParsingType parsingType, TextToColumnsDelimiters delimiters,
            char? otherSeparator, bool splitByLineBreak,
            out (TextToColumnsDelimiters delimiters, char? separator) delimiterAndSeparator)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(sourceRange) || !ExcelActivityArgumentHelper.IsValidRange(destRange))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }

            var sourceWB = sourceRange.AsInternal().Parent.GetWorkbook();
            var destWB = destRange.AsInternal().Parent.GetWorkbook();

            // Both ranges must share the workbook full name and worksheet, because
            // TextToColumnsInternal uses the source workbook and sheet with only the destination's
            // address.
            if (sourceWB.FullName != destWB.FullName ||
                sourceRange.Worksheet != destRange.Worksheet)
            {
                throw new ArgumentException(Resources.CanOnlySplitInTheSameWorkSheet);
            }

            // Only delimited parsing needs a delimiter set and separator; other parsing types fall
            // through to the default tuple.
            if (parsingType == TextToColumnsParsingType.Delimited)
            {
                delimiterAndSeparator = GetDelimiterAndOtherCharacter(
                    delimiters: delimiters,
                    splitByLineBreak: splitByLineBreak,
                    otherSeparator: otherSeparator);
                return;
            }
            // apply default value
            delimiterAndSeparator = default;
        }

        internal static void TextToColumnsInternal(
            IWellDefinedReadRangeRef sourceRange, IReadWriteRangeRef destRange,
            TextToColumnsParsingType parsingType, int numberOfCharactersPerColumn,
            TextToColumnsDelimiters delimiters,
            char? separator,
            TextToColumnsTextQualifier textQualifier,
            bool consecutiveOperatorsAsOne)
        {
            // The source range's workbook is used for both ends; CheckParameters has already made
            // sure the destination lives in the same workbook and sheet.
            var wb = sourceRange.AsInternal().Parent.GetWorkbook();

            wb.TextToColumns(
                sourceRange.Worksheet,
                sourceRange.Address,
                destRange.Address,
                new TextToColumnsSeparatorFactory(
                    parsingType,
                    delimiters,
                    separator,
                    consecutiveOperatorsAsOne,
                    textQualifier,
                    numberOfCharactersPerColumn)
                    .GetSeparator());
        }

        /// <summary>
        /// A line break is expressed as the Other delimiter with the line break character as its
        /// separator, replacing any OtherSeparator. Example: Tab|Comma plus line break becomes
        /// Tab|Comma|Other with ExcelConstants.LineBreakChar; without line break the flags and
        /// OtherSeparator pass through unchanged.
        /// </summary>
        private static (TextToColumnsDelimiters delimiters, char? OtherSeparator) GetDelimiterAndOtherCharacter(
            TextToColumnsDelimiters delimiters, bool splitByLineBreak, char? otherSeparator)
        {
            if (splitByLineBreak)
            {
                delimiters|= TextToColumnsDelimiters.Other;
                return (delimiters, ExcelConstants.LineBreakChar);
            }
            return (delimiters, otherSeparator);
        }

        /// <summary>
        /// Builds the flags from the boolean options, one flag per enabled option. With the
        /// defaults (tabs, semicolon, comma and space on) the result is Tab|Semicolon|Comma|Space.
        /// Line break has no flag of its own here and is added later in
        /// GetDelimiterAndOtherCharacter.
        /// </summary>
        private TextToColumnsDelimiters GetUserSpecifiedDelimiters()
        {
            var result = TextToColumnsDelimiters.None;
            result = SplitByTabs ? result | TextToColumnsDelimiters.Tab : result;
            result = SplitBySemicolon ? result | TextToColumnsDelimiters.Semicolon : result;
            result = SplitByComma ? result | TextToColumnsDelimiters.Comma : result;
            result = SplitBySpace ? result | TextToColumnsDelimiters.Space : result;
            result = SplitByOther ? result | TextToColumnsDelimiters.Other : result;
            return result;
        }
    }
}
