/*
 * Sorts an Excel range by one or more columns taken from a descriptor that child SortColumnX
 * activities fill in. At execution the range argument is validated, and then SortXInternal
 * resolves each sort column's name to a numeric index. How that index is found depends on whether
 * the range is a whole sheet or a well-defined range. The sort is then run on a workbook range
 * wrapper, which is disposed when the sort ends.
 */
using System;
using System.Activities;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using System.ComponentModel;
using System.Activities.Presentation.Model;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// Excel sorting activity.
    /// </summary>
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class SortX : BaseParentActivityWithDescriptor<SortColumnX, SortXDescriptor>
    {
        /// <summary>
        /// A range in the Excel file.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.SortX_RangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> Range { get; set; }

        /// <summary>
        /// Indicates if the data has headers.
        /// </summary>
        [Browsable(false)]
        public bool HasHeaders { get; set; } = true;

        /// <summary>
        /// Create a new instance of the <see cref="SortX"/> class.
        /// </summary>
        public SortX() : base(true) { }

        /// <inheritdoc />
        protected override string DoDisplayName => Resources.Do;
        
        /// <inheritdoc />
        protected override string NoChildActivitiesFoundError => Resources.NoChildActivitiesFound;

        /// <inheritdoc />
        protected override void ValidateArguments(ActivityContext context)
        {
            // The returned range is discarded; the call serves only to throw if Range does not
            // resolve to a valid range.
            _ = ExcelActivityArgumentHelper.GetValidRangeOrThrow(Range, context);
        }

        /// <inheritdoc />
        protected override void ExecuteDoWork(ActivityContext context, SortXDescriptor descriptor)
        {
            SortXInternal(Range.Get(context), descriptor, HasHeaders);
        }

        internal static void CheckParams(IReadWriteRangeRef range)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                // An invalid range is reported as ArgumentNullException, carrying the localized
                // invalid-range message.
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }
        }

        internal static void SortXInternal(IReadWriteRangeRef sRange, SortXDescriptor descriptor, bool hasHeaders)
        {
            var sourceRange = sRange;
            var extendedWorkBook = sourceRange.AsInternal().Parent.GetWorkbook();
            // A table reference is addressed by its table name and anything else by its address,
            // so sorting a table targets the whole table object.
            using (var wrapper = extendedWorkBook.CreateRange(sourceRange.Worksheet, (sourceRange as ITableRef)?.TableName ?? sourceRange.Address))
            {
                switch (sourceRange)
                {
                    // Order matters: a reference that is both a sheet and a well-defined range
                    // takes this branch. Sheet columns get absolute indexes, and here the
                    // hasHeaders flag decides how names map to columns.
                    case ISheetRef:
                        descriptor.SortColumns.ForEach(sc =>
                        {
                            sc.ColumnIndex = sourceRange.GetAbsoluteColumnIndexFromColumnName(
                                hasHeaders,
                                sc.ColumnName,
                                extendedWorkBook);
                        });
                        break;
                    // For bounded ranges the index is relative to the range, and the used range
                    // may be extended while resolving the name.
                    case IWellDefinedReadRangeRef:
                        descriptor.SortColumns.ForEach(sc =>
                        {
                            sc.ColumnIndex = sourceRange.GetRelativeColumnIndexFromColumnName(
                                sc.ColumnName, extendUsedRange: true);
                        });
                        break;
                    default:
                        throw new ArgumentException(string.Format(Resources.UnkownRangeType_ExceptionMessage, sourceRange.GetType().Name));
                }

                // The header flag passed to the sort is true only for non-table ranges; a table
                // always sorts with false. The hasHeaders parameter affects only column-name
                // resolution above.
                var sortHasHeaders = (sourceRange as ITableRef)?.TableName == null;
                extendedWorkBook.SortOperations.SortRange(
                    wrapper,
                    descriptor,
                    sortHasHeaders);
            }
        }
    }
}
