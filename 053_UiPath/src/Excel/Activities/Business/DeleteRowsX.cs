/*
 * Deletes rows from a worksheet range, either by a chosen option or at positions typed as a
 * comma-separated list of row numbers and spans. ExecuteAsync validates the range, parses the
 * positions with RowUtils.TryParseRowIndexes, and rejects a current-row handle. It then passes
 * everything to the workbook's row operation on a worker thread. CacheMetadata repeats the
 * position check at design time for literal values. The constructor adds a warning when the
 * activity sits inside ExcelForEachRowX.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern"), ToolboxItemFilter("Business")]
    public class DeleteRowsX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("SourceRange")]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> Range { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DeleteRowsOptionDisplayName")]
        [RequiredArgument]
        public DeleteRowsOption DeleteRowsOption { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("RowPositionsDisplayName")]
        public InArgument<string> RowPositions { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("HasHeadersDisplayName")]
        public bool HasHeaders { get; set; } = true;

        public DeleteRowsX()
        {
            // The parent is matched by type name, not by type identity.
            Constraints.Add(ActivityConstraints.HasNoParent<DeleteRowsX>(act => act.GetType().Name == typeof(ExcelForEachRowX).Name, UiPath_Excel_Activities.Activity_DeleteRowX_ValidationWarning_DoNotUseInsideForEach));
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = Range.Get(context);
            var rowPositions = RowPositions.Get(context);
            CheckParameters(range, DeleteRowsOption, rowPositions, out var parsedRowPositions);

            await Task.Run(() =>
            {
                DeleteRowsInternal(range, DeleteRowsOption, HasHeaders, parsedRowPositions);
            }, cancellationToken);

            return _ => { };
        }

        /// <summary>
        /// Positions are parsed for every option, but a parse failure is an error only for
        /// DeleteRowsOption.Specific. For other options, an unparsable value just leaves the parsed
        /// list empty.
        /// </summary>
        internal static void CheckParameters(IReadWriteRangeRef range, DeleteRowsOption deleteRowsOption, string rowsToDeleteString, out IEnumerable<RowRange> parsedRowPositions)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.InvalidRangeException);
            }

            var validRows = RowUtils.TryParseRowIndexes(rowsToDeleteString, out parsedRowPositions);

            if (deleteRowsOption == DeleteRowsOption.Specific && !validRows)
            {
                throw new ArgumentException(UiPath_Excel_Activities.RowPositionFormatError);
            }

            // A current-row handle is refused here even though it passed the range check above.
            if (range is ICurrentRowQuickHandle)
            {
                throw new ArgumentException(UiPath_Excel_Activities.DeleteRowX_CannotDeleteCurrentRow_Error);
            }
        }

        internal static void DeleteRowsInternal(IReadWriteRangeRef range, DeleteRowsOption deleteRowsOption, bool hasHeaders, IEnumerable<RowRange> parsedRowPositions)
        {
            var excelProcess = range.AsInternal().Parent.GetWorkbook();
            // The last argument is true when the range is a table reference with a non-blank name,
            // or when HasHeaders is false. A sheet reference is flagged separately by the
            // ISheetRef test.
            excelProcess.RowOperations.DeleteRows(range.Address, range.Worksheet, deleteRowsOption, range is ISheetRef, parsedRowPositions, (range is ITableRef tableXRef && !string.IsNullOrWhiteSpace(tableXRef.TableName)) || !hasHeaders);
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            //Validate if deleting specific rows, that the RowPositions are correct - either numbers or ranges
            //throw here just for design time because on runtime we are using the out bool checking
            //and giving a different error for when it is not set to something other than and empty string
            if (DeleteRowsOption != DeleteRowsOption.Specific)
            {
                return;
            }

            // A missing expression gets its own not-set error, separate from the format error.
            if (RowPositions?.Expression == null)
            {
                metadata.AddValidationError(UiPath_Excel_Activities.RowPositionNotSetError);
                return;
            }

            // Only a literal can be parsed at design time. Variables and other expressions are
            // left to the runtime check in CheckParameters.
            var deleteRowsLiteral = RowPositions?.Expression as Literal<string>;
            if (deleteRowsLiteral != null)
            {
                var result = RowUtils.TryParseRowIndexes(deleteRowsLiteral.Value, out _);
                if (!result)
                {
                    metadata.AddValidationError(UiPath_Excel_Activities.RowPositionFormatError);
                }
            }
        }
    }

    internal static class RowUtils
    {
        /// <summary>
        /// The pattern accepts one or more comma-separated entries, each a number or two numbers
        /// joined by a hyphen, with spaces allowed around the commas. For example, "1, 4-7"
        /// matches, while "1,,2" and "-3" do not.
        /// </summary>
        private const string PositionFormat = @"^\d+(-\d+)?(\s*,\s*\d+(-\d+)?)*$";

        /// <summary>
        /// Null or non-matching text returns false with an empty list. Example: "1, 7-4" gives the
        /// spans 1 to 1 and 4 to 7, because each span is ordered with Min and Max. A number too
        /// large for int still matches the pattern but fails int.TryParse, so that entry is dropped
        /// while the method still returns true.
        /// </summary>
        public static bool TryParseRowIndexes(string positions, out IEnumerable<RowRange> parsedPositions)
        {
            if (positions == null || !Regex.IsMatch(positions.Trim(), PositionFormat))
            {
                parsedPositions = Enumerable.Empty<RowRange>();
                return false;
            }

            var result = new List<RowRange>();

            // The split runs on the untrimmed text. This works because int.TryParse allows leading
            // and trailing white space by default, so " 7" still parses.
            foreach (var rule in positions.Split(','))
            {
                if (int.TryParse(rule, out var i))
                {
                    result.Add(new RowRange { StartRowIndex = i, EndRowIndex = i });
                    continue;
                }

                // For a hyphenated entry the pattern guarantees exactly two parts. A lone number
                // that overflowed yields one part, which fails on the first TryParse before the
                // second index is read.
                var positionBounds = rule.Split('-');
                if (int.TryParse(positionBounds[0], out var from))
                {
                    if (int.TryParse(positionBounds[1], out var to))
                    {
                        result.Add(new RowRange { StartRowIndex = Math.Min(from, to), EndRowIndex = Math.Max(from, to) });
                    }
                }
            }

            parsedPositions = result;
            return true;
        }
    }
}
