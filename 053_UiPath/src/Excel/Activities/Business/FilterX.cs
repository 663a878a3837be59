/*
 * Applies an autofilter to one column of a read-write range, or clears filters from that range. At
 * design time CacheMetadata checks the column name and the filter definition, but skips both
 * checks when ClearFilter is set. At run time ExecuteAsync resolves the range, builds a filter
 * processor from it, and then calls either ExecuteClearAsync or ExecuteFilterAsync; each of these
 * runs the processor on a worker task. The static CheckParams and FilterInternal follow the same
 * two paths synchronously. CheckParams builds the filter from either a list of basic values or two
 * conditions, and FilterInternal passes it to ExecuteFilter or ExecuteClear.
 */
using System.Activities;
using System.Threading.Tasks;
using System.ComponentModel;
using System;
using System.Collections.Generic;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;
using System.Threading;
using UiPath.Excel.Contract;
using UiPath.Excel.Activities.Business.Filter;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// ClearFilter decides the path in both validation and execution. When it is true, ColumnName
    /// becomes optional and FilterArgument is not consulted.
    /// </summary>
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class FilterX : ExcelBusinessActivity
    {
        #region Constructors

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the excel range to filter.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FilterX_SourceRange))]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> Range { get; set; }

        /// <summary>
        /// Gets or sets the Column Name.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.FilterX_ColumnName))]
        public InArgument<string> ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the HasHeaders.
        /// </summary>
        [Browsable(false)]
        public bool HasHeaders { get; set; } = true;

        /// <summary>
        /// Holds the filter definition. At design time ValidateFilterArguments validates it and
        /// registers its arguments; at run time BuildFilter turns it into an IExcelFilter using the
        /// activity context.
        /// </summary>
        [Browsable(false)]
        public FilterArgument FilterArgument { get; set; }

        /// <summary>
        /// Gets or sets the ClearFilter.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.FilteX_ClearFilterDisplayName))]
        public bool ClearFilter { get; set; }

        #endregion

        #region Protected Methods
        /// <summary>
        /// Returning early when ClearFilter is set means a clear operation with no column and no
        /// FilterArgument raises no design-time errors.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if(ClearFilter)
                return;

            ValidateFilterArguments(metadata);
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var rangeValue = ExcelActivityArgumentHelper.GetValidRangeOrThrow<IReadWriteRangeRef>(Range, context);
            // ColumnName is not a required argument, so it may be unset. In that case columnName
            // is null, and the clear path treats null as a request to clear every column.
            var columnName = ColumnName?.Get(context);

            var workBook = rangeValue.AsInternal().Parent.GetWorkbook();
            // The processor is built once from the range and shared by both branches, so the
            // range's kind decides which processor applies or clears the filter.
            var filterProcessor = RangeValueFilterFactory.Build(rangeValue);
            if (ClearFilter)
            {
                await ExecuteClearAsync(rangeValue, columnName, workBook, filterProcessor, cancellationToken);
            }
            else
            {
                await ExecuteFilterAsync(context, rangeValue, columnName, workBook, filterProcessor, cancellationToken);
            }

            // The activity has no outputs, so the completion delegate does nothing.
            return delegate { return; };
        }

        private async Task ExecuteFilterAsync(AsyncCodeActivityContext context, IReadWriteRangeRef rangeValue, string columnName, 
                                    IExtendedWorkbook workBook, IRangeValueFilterProcessor filterProcessor, CancellationToken cancellationToken)
        {
            // The design-time checks only look at whether expressions exist. A column expression
            // can still evaluate to an empty string at run time, so the checks are repeated here
            // on the actual value.
            CheckFilterParameters(columnName);
            // The column index is relative to the range, so the same column name can give
            // different numbers for ranges that start at different columns.
            int columnNumber = rangeValue.GetRelativeColumnIndexFromColumnName(columnName);
            IExcelFilter filter = FilterArgument.BuildFilter(context);
            // The cancellation token given to Task.Run can only stop the filter before it starts;
            // once ApplyFilter is running, the token does not interrupt it.
            await Task.Run(() => { filterProcessor.ApplyFilter(rangeValue, columnNumber, workBook, filter); }, cancellationToken );
        }

        private void CheckFilterParameters(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException(Resources.FilterX_ColumnNameIsRequriedForFilter);
            }

            if (FilterArgument == null)
            {
                throw new ArgumentNullException(Resources.ProvideAtLeastOneFilter);
            }
        }

        private static async Task ExecuteClearAsync(IReadWriteRangeRef rangeValue, string columnName, 
                            IExtendedWorkbook workBook, IRangeValueFilterProcessor filterProcessor, CancellationToken cancellationToken)
        {
            // An empty or missing column name clears the filter on all columns of the range. A
            // named column is cleared on its own by applying a fresh ClearFilter to it.
            if (string.IsNullOrEmpty(columnName))
            {
                await Task.Run(() => { filterProcessor.ClearAllColumns(rangeValue, workBook); }, cancellationToken );
            }
            else
            {
                int columnNumber = rangeValue.GetRelativeColumnIndexFromColumnName(columnName);
                var clearFilter = new Extensions.ClearFilter();
                await Task.Run(() => { filterProcessor.ClearColumn(rangeValue, workBook, columnNumber, clearFilter); }, cancellationToken );
            }
        }

        /// <summary>
        /// Synchronous counterpart of ExecuteFilterAsync, used by FilterInternal. It builds its own
        /// processor and looks up the workbook itself rather than receiving them as arguments.
        /// </summary>
        private static void ExecuteFilter(IReadWriteRangeRef rangeValue, string columnName, IExcelFilter filter)
        {
            var filterProcessor = RangeValueFilterFactory.Build(rangeValue);
            int columnNumber = rangeValue.GetRelativeColumnIndexFromColumnName(columnName);
            filterProcessor.ApplyFilter(rangeValue, columnNumber, rangeValue.AsInternal().Parent.GetWorkbook(), filter);
        }

        /// <summary>
        /// Synchronous counterpart of ExecuteClearAsync, with the same rule: an empty column name
        /// clears all columns, and a named column clears only that one.
        /// </summary>
        private static void ExecuteClear(IReadWriteRangeRef rangeValue, string columnName)
        {
            var filterProcessor = RangeValueFilterFactory.Build(rangeValue);
            IExtendedWorkbook workBook = rangeValue.AsInternal().Parent.GetWorkbook();
            if (string.IsNullOrEmpty(columnName))
            {
                filterProcessor.ClearAllColumns(rangeValue, workBook);
            }
            else
            {
                int columnNumber = rangeValue.GetRelativeColumnIndexFromColumnName(columnName);
                var clearFilter = new Extensions.ClearFilter();
                filterProcessor.ClearColumn(rangeValue, workBook, columnNumber, clearFilter);
            }
        }
        /// <summary>
        /// Only checks whether a ColumnName expression is present, not its value. Both errors can
        /// be reported together. The FilterArgument's own validation and argument registration run
        /// only when it exists, so its arguments are registered only when the activity is filtering
        /// rather than clearing.
        /// </summary>
        private void ValidateFilterArguments(CodeActivityMetadata metadata)
        {
            if (ColumnName?.Expression == null)
            {
                metadata.AddValidationError(Resources.FilterX_ColumnNameRequired);
            }

            if (FilterArgument == null)
            {
                metadata.AddValidationError(Resources.ProvideAtLeastOneFilter);
            }

            FilterArgument?.Validate(metadata);
            FilterArgument?.RegisterArguments(metadata);
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// The range is validated before the clearFilter check, so an invalid range fails even when
        /// clearing; a clear then returns with filter still null. useBasicFilter takes priority
        /// over the advanced settings. Missing operators or conditions fall back to their enum's
        /// default value through GetValueOrDefault, so a null condition1 becomes the default member
        /// of ExcelFilterOperator.
        /// </summary>
        internal static void CheckParams(IReadWriteRangeRef range, bool clearFilter, string columnName, bool useBasicFilter, List<string> basicValues,
                                                    LogicalOperator? logicalOperator, string value1, ExcelFilterOperator? condition1, 
                                                     string value2, ExcelFilterOperator? condition2, out IExcelFilter filter)
        {
            filter = null;
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }
            if (clearFilter)
                return;
            if (string.IsNullOrEmpty(columnName))
            {
                throw new ArgumentNullException(Resources.FilterX_ColumnNameIsRequriedForFilter);
            }

            if (useBasicFilter)
            {
                filter = ExcelFilterFactory.BuildBasicFilter(basicValues);
                return;
            }

            filter = ExcelFilterFactory.BuildAdvancedFilter(logicalOperator.GetValueOrDefault(),
                                           value1, condition1.GetValueOrDefault(), 
                                           value2, condition2.GetValueOrDefault());
        }

        /// <summary>
        /// Expects the filter produced by CheckParams. When clearFilter is true, the filter
        /// argument is ignored, which matches CheckParams leaving it null in that case.
        /// </summary>
        internal static void FilterInternal(IReadWriteRangeRef range, bool clearFilter, string columnName, IExcelFilter filter)
        {
            if (clearFilter)
            {
                ExecuteClear(range, columnName);
            }
            else
            {
                ExecuteFilter(range, columnName, filter);
            }
        }
        #endregion
    }
}
