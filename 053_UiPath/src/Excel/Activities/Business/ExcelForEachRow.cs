/*
 * Obsolete workflow loop that runs its body once per row of an Excel range. Execute validates the
 * range, builds a CurrentRowQuickHandle and stores it in an implementation variable.
 * InternalExecute then iterates over it, scheduling the body with the row handle and its index and
 * passing itself as the completion callback, so each finished body moves on to the next row.
 * Autosave on the source workbook is switched off while rows run and switched back on either per
 * row or when the loop ends, depending on SaveAfterEachRow.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities.Business;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [Obsolete("Deprecated, use ExcelForEachRowX instead")]
    public class ExcelForEachRow : BusinessForEach
    {
        /// <summary>
        ///     The variable used to iterate row by row.
        /// </summary>
        public static readonly string RowVariableName = "CurrentRow";

        /// <summary>
        ///     The variable used as a way to track iterations.
        /// </summary>
        public static readonly string IndexVariableName = "CurrentIndex";
        /// <summary>
        /// Holds the row enumerator between iterations; it must be registered in CacheMetadata to
        /// be readable from the context.
        /// </summary>
        private readonly Variable<CurrentRowQuickHandle> _currentRowEnumerator;

        public ExcelForEachRow()
        {
            _currentRowEnumerator = new Variable<CurrentRowQuickHandle>();

            // The body receives the row handle as CurrentRow and the index as CurrentIndex, inside
            // an initially empty Sequence.
            Body = new ActivityAction<CurrentRowQuickHandle, int>
            {
                Argument1 = new DelegateInArgument<CurrentRowQuickHandle>(RowVariableName),
                Argument2 = new DelegateInArgument<int>(IndexVariableName),
                Handler = new Sequence { DisplayName = Resources.Do }
            };
        }

        [BrowsableAttribute(false)]
        public ActivityAction<CurrentRowQuickHandle, int> Body { get; set; }

        /// <summary>
        ///     The range of data to iterate row by row.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ExcelForEachRow_Range))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> Range { get; set; }

        /// <summary>
        ///     Whether or not the first row of the Range contain headers.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.HasHeadersDisplayName))]
        [RequiredArgument]
        public bool HasHeaders { get; set; }

        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ExcelForEachRow_SaveEachRow_DisplayName))]
        public bool SaveAfterEachRow { get; set; }
        
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.EmptyRowBehaviorDisplayName))]
        public EmptyRowBehavior EmptyRowBehavior { get; set; } = EmptyRowBehavior.StopAfterThreeConsecutiveEmptyRows;

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            metadata.AddImplementationVariable(_currentRowEnumerator);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // With no body handler there is nothing to run, so the loop exits before the range is
            // even validated.
            if (Body?.Handler == null)
            {
                return;
            }

            var rangeRef = ExcelActivityArgumentHelper.GetValidRangeOrThrow(Range, context);

            base.Execute(context);

            // A table reference that exposes Columns forces headers off. For example, a plain
            // range with HasHeaders set to true gives true, while such a table gives false
            // whatever HasHeaders says.
            var hasHeaders = (rangeRef as ITableRef)?.Columns == null && HasHeaders;
            var rowQuickHandle = new CurrentRowQuickHandle(rangeRef, EmptyRowBehavior, hasHeaders);
            _currentRowEnumerator.Set(context, rowQuickHandle);
            // Passing null as the completed instance starts the first iteration.
            InternalExecute(context, null);
        }

        private void InternalExecute(NativeActivityContext context, ActivityInstance completedInstance)
        {
            _currentRowEnumerator.Iterate(context, completedInstance,
                Break.Get(context),
                (quickHandle) =>
                {
                    try
                    {
                        quickHandle.SrcWorkbook.SetAutoSaveEnabledState(false);
                        // ScheduleAction only queues the body, so the finally block below runs
                        // right after scheduling; InternalExecute is called again when that body
                        // completes.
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
        
        /// <summary>
        /// Used both for normal completion and for exit through Break. When SaveAfterEachRow is
        /// false, autosave was left off during the loop and is restored here once.
        /// </summary>
        private void LoopCompletedOrExitAction(CurrentRowQuickHandle quickHandle)
        {
            if (!SaveAfterEachRow)
            {
                quickHandle.SrcWorkbook.SetAutoSaveEnabledState(true);
            }
        }
    }
}
