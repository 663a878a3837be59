using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities.QuickHandle;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// Activity that appends a source range to a destination range, optionally transposed and
    /// starting at a named destination column; the work runs on a thread-pool task and produces no
    /// outputs.
    /// </summary>
    [ToolboxItemFilter(Constants.BusinessCategory)]
    [ToolboxItemFilter(Constants.ModernCategory)]
    public class AppendRangeX : ExcelBusinessActivity
    {
        #region Properties

        /// <summary>
        ///    Instance of source (copy) range, a required property.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.AppendRangeX_SourceRangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> SourceRange { get; set; }

        /// <summary>
        ///    Instance of destination (paste) range, a required property
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.AppendRangeX_DestinationRangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadWriteRangeRef> DestinationRange { get; set; }

        /// <summary>
        ///    Options used when appending, i.e. CopyOnly, MergeCells, OverwriteCells.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.AppendRangeX_AppendOptionsDisplayName))]
        public CopyPasteRangeOptions PasteOptions { get; set; }

        /// <summary>
        ///    Decides whether or not to transpose the range when appending.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.AppendRangeX_TransposeDisplayName))]
        public bool Transpose { get; set; }

        /// <summary>
        ///    Whether or not the first row of the SourceRange contains headers.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.AppendX_HasHeaders))]
        public bool HasHeaders { get; set; }

        /// <summary>
        ///    Designates the first column of the DestinationRange to start appending to.
        ///    Columns to the left of the StartingColumnName can be compressed.
        ///    None of the columns left of the StartingColumnName can be expanded, nor moved.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.AppendRangeX_StartingColumnName))]
        public InArgument<string> StartingColumnName { get; set; }

        /// <summary>
        ///   Whether or not the first row of the DestinationRange contains headers.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.AppendX_DestinationHasHeaders_DisplayName))]
        public bool DestinationHasHeaders { get; set; }

        #endregion


        #region Constructors

        #endregion


        #region Protected Methods

        /// <summary>
        /// Inputs are read and validated on the workflow thread before the Excel work is offloaded
        /// to Task.Run.
        /// </summary>
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Inputs
            var rangeToCopy = SourceRange.Get(context);
            var rangeToAppendTo = DestinationRange.Get(context);
            var columnName = StartingColumnName.Get(context);

            // Check inputs validity
            CheckParams(rangeToAppendTo, rangeToCopy);

            // Execute
            await Task.Run(() => AppendRangeInternal(rangeToAppendTo, rangeToCopy, columnName, Transpose, PasteOptions, DestinationHasHeaders, HasHeaders), cancellationToken);

            // Outputs
            return (asyncCodeActivityContext) => { };
        }

        #endregion


        #region Internal Methods

        /// <summary>
        /// Both ranges must pass IsValidRange; either one failing raises ArgumentNullException with
        /// the shared invalid-range message.
        /// </summary>
        internal static void CheckParams(IReadWriteRangeRef destination, IReadRangeRef source)
        {
            if (!destination.IsValidRange() || !source.IsValidRange())
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }
        }

        /// <summary>
        /// excludeSourceHeaders drops the first source row from the copy; destinationHasHeaders
        /// only affects how columnName is matched to a column index.
        /// </summary>
        internal static void AppendRangeInternal(IReadWriteRangeRef destination, IReadRangeRef source, string columnName, bool transpose, CopyPasteRangeOptions pasteOptions, bool destinationHasHeaders, bool excludeSourceHeaders)
        {
            var destinationRangeRef = destination.AsInternal();
            var destinationWorkbook = destinationRangeRef.Parent.GetWorkbook();

            // Calculate starting index of the column name, using Excel ranges
            var startColumn = string.IsNullOrEmpty(columnName)
                ? 1 : destination.GetRelativeColumnIndexFromColumnName(destinationHasHeaders, columnName, destinationWorkbook);

            // Source and destination may belong to different workbooks, so each side resolves its
            // own workbook.
            var sourceRangeRef = source.AsInternal();
            var sourceWorkbook = sourceRangeRef.Parent.GetWorkbook();

            var sourceRangeInfo = source.GetExcelRangeInfo();
            var destinationRangeInfo = destination.GetExcelRangeInfo();

            // Smart extension is only turned on when source and destination are the same range
            // type, such as both tables or both plain ranges.
            using var copyRangeWrapper = sourceWorkbook
                .CreateRangeBuilder(sourceRangeInfo)
                .WithSmartExtendRange(sourceRangeInfo.Type == destinationRangeInfo.Type, false) // Smart handling only throws when we are somehow dealing with columns
                .WithSkipHeaders(skip: excludeSourceHeaders)
                .Build();

            // A null wrapper means the builder produced no range to copy (for example, only a
            // header row was skipped), so the append is skipped without error.
            if (copyRangeWrapper == null)
            {
                return;
            }

            // Append the source range to the destination range with the chosen options
            destinationWorkbook.WorksheetOperations.AppendRange(copyRangeWrapper, destinationRangeInfo, transpose, pasteOptions, startColumn);
        }

        #endregion
    }
}
