/*
 * Loops over the rows of a validated Excel range, scheduling the Body action once per row with a
 * row handle and that row's index. Execute builds a CurrentRowQuickHandle, stores it in an
 * implementation variable and calls InternalExecute. InternalExecute passes itself to Iterate as
 * the completion callback, so each finished Body run leads to the next Iterate step. Workbook
 * autosave is switched off around each row. It is turned back on either right after each row is
 * scheduled or once when the loop ends, depending on SaveAfterEachRow.
 */
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities.Business;

#pragma warning disable 1591

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// Iterate over each row in an Excel worksheet.
    /// </summary>
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class ExcelForEachRowX : BusinessForEach
    {
        /// <summary>
        /// Holds the row handle between Body runs, because each completion callback reads it back
        /// from the context; it is registered as an implementation variable in CacheMetadata.
        /// </summary>
        private readonly Variable<CurrentRowQuickHandle> _currentRowEnumerator;

        /// <summary>
        /// The name of the row variable
        /// </summary>
        public static readonly string RowVariableName = "CurrentRow";

        /// <summary>
        /// The name of the index variable
        /// </summary>
        public static readonly string IndexVariableName = "CurrentIndex";

        /// <summary>
        /// Object that defines the behavior of extracted values from excel
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.EmptyRowBehaviorDisplayName))]
        public EmptyRowBehavior EmptyRowBehavior { get; set; } = EmptyRowBehavior.StopAfterThreeConsecutiveEmptyRows;

        /// <summary>
        /// Action which is executed for each row.
        /// </summary>
        [Browsable(false)]
        public ActivityAction<CurrentRowQuickHandle, int> Body { get; set; }

        /// <summary>
        /// Range to iterate over
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.ExcelForEachRow_Range))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> Range { get; set; }

        /// <summary>
        /// Set to true if the first row contains the column headers
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.HasHeadersDisplayName))]
        [RequiredArgument]
        public bool HasHeaders { get; set; }

        /// <summary>
        /// Set to true to save the workbook after each processed row.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.ExcelForEachRow_SaveEachRow_DisplayName))]
        public bool SaveAfterEachRow { get; set; }

        /// <summary>
        /// Inits the Body
        /// </summary>
        public ExcelForEachRowX()
        {
            _currentRowEnumerator = new Variable<CurrentRowQuickHandle>();
            Body = new ActivityAction<CurrentRowQuickHandle, int>
            {
                Argument1 = new DelegateInArgument<CurrentRowQuickHandle>(RowVariableName),
                Argument2 = new DelegateInArgument<int>(IndexVariableName),
                Handler = new Sequence
                {
                    DisplayName = UiPath_Excel_Activities.Do
                }
            };
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.AddImplementationVariable(_currentRowEnumerator);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // With no handler, nothing runs and the range is not even validated.
            if (Body?.Handler is null)
            {
                return;
            }

            // Validation comes before base.Execute, so a null range or one not attached to Excel
            // throws before the base class runs.
            var validRange = Range.GetValidRangeOrThrow(context);
            base.Execute(context);
            // Headers are used only when HasHeaders is set and the range is not a table reference
            // with non-null Columns; for such a table reference, HasHeaders is ignored.
            var useHeaders = (validRange as ITableRef)?.Columns is null && HasHeaders;
            CurrentRowQuickHandle current = new CurrentRowQuickHandle(validRange, EmptyRowBehavior, useHeaders);
            _currentRowEnumerator.Set(context, current);
            // A null completed instance marks the first pass, before any row has run.
            InternalExecute(context, null);
        }

        // Funnels enumerating logic into activity body execution
        private void InternalExecute(NativeActivityContext context, ActivityInstance completedInstance)
        {
            _currentRowEnumerator.Iterate(context, completedInstance, Break.Get(context),
                quickHandle =>
                {
                    try
                    {
                        // ScheduleAction only queues the Body, so the finally block below runs
                        // before the row is processed; with SaveAfterEachRow set, autosave is
                        // therefore back on while the Body runs.
                        quickHandle.SrcWorkbook.SetAutoSaveEnabledState(false);
                        // Giving InternalExecute as the completion callback makes each finished
                        // row start the next iteration step.
                        context.ScheduleAction(Body, quickHandle, quickHandle.GetCurrentIndex(), InternalExecute);
                    }
                    finally
                    {
                        if (SaveAfterEachRow)
                        {
                            quickHandle.SrcWorkbook.SetAutoSaveEnabledState(true);
                        }
                    }

                },
                LoopCompletedOrExitAction,
                LoopCompletedOrExitAction);
        }

        private void LoopCompletedOrExitAction(CurrentRowQuickHandle quickHandle)
        {
            // When per-row saving is off, autosave stays disabled for the whole loop and is
            // restored here once, when the loop completes or exits.
            if (!SaveAfterEachRow)
            {
                quickHandle.SrcWorkbook.SetAutoSaveEnabledState(true);
            }
        }
    }
}
