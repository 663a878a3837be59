/*
 * Loops over the visible sheets of a workbook and runs the Body action once per sheet, passing a
 * sheet handle and a 1-based index. Execute takes an enumerator over the visible sheet names,
 * stores it and a zero counter in implementation variables, and makes the first call to
 * InternalExecute. Each step of InternalExecute moves to the next sheet, makes it current, raises
 * the counter and schedules Body with InternalExecute as the completion callback. The loop
 * therefore advances only when the previous body finishes, and stops on cancellation, when the
 * enumerator runs out, or according to the Break value given to Iterate.
 */
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using UiPath.Excel.Activities.QuickHandle;
using UiPath.Excel.Activities.Properties;

using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Business;
using System.ComponentModel;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;
#nullable enable

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class ForEachSheetX : BusinessForEach
    {
        #region Constructors

        /// <summary>
        /// Builds a default Body whose two delegate arguments use the published variable names,
        /// with an empty Sequence as its handler.
        /// </summary>
        public ForEachSheetX()
        {
            _currentSheetEnumerator = new Variable<IEnumerator<string>>();
            _index = new Variable<int>();
            Body = new ActivityAction<WorksheetQuickHandle, int>
            {
                Argument1 = new DelegateInArgument<WorksheetQuickHandle>(SheetVariableName),
                Argument2 = new DelegateInArgument<int>(IndexVariableName),
                Handler = new Sequence { DisplayName = Resources.Do }
            };
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // These are registered as implementation variables so the enumerator and the counter
            // survive between scheduled callbacks of the same activity instance.
            metadata.AddImplementationVariable(_currentSheetEnumerator);
            metadata.AddImplementationVariable(_index);
        }

        #endregion

        
        #region Properties

        /// <summary>
        /// Gets or sets the summary of each sheet.
        /// </summary>
        [Browsable(false)]
        public ActivityAction<WorksheetQuickHandle, int>? Body { get; set; }

        /// <summary>
        /// Gets or sets the Excel application scope from which to get the Excel workbook.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.Activity_ForEachSheetX_Property_Workbook_Name))]
        [RequiredArgument]
        [MetadataInfo(Key = Constants.IsAutoFillTarget)]
        public InArgument<IWorkbookQuickHandle>? Workbook { get; set; }

        private readonly Variable<IEnumerator<string>> _currentSheetEnumerator;
        private readonly Variable<int> _index;

        #endregion


        #region Protected Methods

        protected override void Execute(NativeActivityContext context)
        {
            // When there is no handler, nothing is enumerated and base.Execute is not called.
            if (Body?.Handler == null) return;
            var activityWorkbook = Workbook.Get(context);
            base.Execute(context);
            var sheets = activityWorkbook.AsInternal().GetWorkbook().GetVisibleSheets();
            _currentSheetEnumerator.Set(context, sheets.GetEnumerator());
            // The counter starts at 0 and is increased before each body is scheduled, so the first
            // sheet gets index 1, the second gets 2, and so on.
            _index.Set(context, 0);
            InternalExecute(context, null);
        }

        private void InternalExecute(NativeActivityContext context, ActivityInstance? completedInstance)
        {
            // When cancellation is requested, no further body is scheduled, which ends the loop.
            if (context.IsCancellationRequested) { return; }
            var workbook = Workbook.Get(context);
            var spreadSheetworkbook = workbook.AsInternal().GetWorkbook();

            _currentSheetEnumerator.Iterate(context, completedInstance, Break.Get(context), (sheetsEnumerator) => {
                var sheetName = sheetsEnumerator.Current;
                var currentIndex = _index.Get(context) + 1;
                _index.Set(context, currentIndex);
                // Makes the sheet current before the body is scheduled; the body then receives
                // workbook.SelectedSheet as its sheet argument.
                spreadSheetworkbook.SetSheet(sheetName, false);
                context.ScheduleAction(Body, workbook.SelectedSheet, currentIndex, InternalExecute);
            });
        }
        #endregion


        #region Internal Methods

        /// <summary>
        /// Default names for the Body delegate's sheet and index arguments, assigned in the
        /// constructor.
        /// </summary>
        public static readonly string SheetVariableName = "CurrentSheet";
        public static readonly string IndexVariableName = "CurrentIndex";

        #endregion
    }
}
