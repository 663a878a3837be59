/*
 * Copies a worksheet range to another range, copies a range to the clipboard, or pastes the
 * clipboard into a range, depending on which argument is a clipboard placeholder. ExecuteAsync
 * reads both arguments and validates them with CheckParameters. It then runs
 * CopyPasteRangeInternal on a worker thread, which picks CopyToClipboard, PasteFromClipboard or
 * CopyPaste. Each path reaches the workbook through the range's parent, builds a wrapper range
 * that is disposed when the path returns, and hands that range to a workbook operation.
 * Destination addresses pass through GetPasteAddress first, so a whole-sheet destination becomes
 * its first cell.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Helpers;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern"), ToolboxItemFilter("Business")]
    public class CopyPasteRangeX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("SourceRange")]
        [RequiredArgument]
        [MetadataInfo(Key = "ExcelAllowPasteFromClipboardMetadataKey")]
        public InArgument<IReadRangeRef> SourceRange { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CopyRange_ExcludeHeaderFromSourceTable")]
        [DefaultValue(true)]
        public bool ExcludeHeaderFromSourceTable { get; set; } = true;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CopyRange_ExcludeSourceHeaders")]
        [DefaultValue(false)]
        public bool ExcludeHeaders { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CopyRangeX_DestinationRangeDisplayName")]
        [RequiredArgument]
        [MetadataInfo(Key = "ExcelAllowCopyToClipboardMetadataKey")]
        public InArgument<IReadWriteRangeRef> DestinationRange { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CopyRangeX_TransposeDisplayName")]
        public bool Transpose { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CopyRangeX_PasteOptionsDisplayName")]
        public CopyPasteRangeOptions PasteOptions { get; set; }

        /// <summary>
        /// Both arguments are read on the workflow thread before Task.Run. The cancellation token
        /// given to Task.Run only prevents the work from starting; it does not stop work already
        /// running. The returned callback is empty because the activity sets no outputs.
        /// </summary>
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var sourceRange = SourceRange.Get(context);
            var destinationRange = DestinationRange.Get(context);
            CheckParameters(sourceRange, destinationRange);

            await Task.Run(() =>
            {
                CopyPasteRangeInternal(destinationRange, sourceRange, ExcludeHeaderFromSourceTable, ExcludeHeaders, Transpose, PasteOptions);
            }, cancellationToken);

            return _ => { };
        }

        /// <summary>
        /// A clipboard placeholder skips the range-validity test. Only one of the two arguments may
        /// be a placeholder; when both are, the source-and-destination error is thrown.
        /// </summary>
        internal static void CheckParameters(IReadRangeRef sourceRange, IReadWriteRangeRef destinationRange)
        {
            // clipboard placeholder passes ValidRange
            if (!destinationRange.IsClipboardPlaceholder() && !ExcelActivityArgumentHelper.IsValidRange(destinationRange))
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.InvalidRangeException);
            }

            if (!sourceRange.IsClipboardPlaceholder() && !ExcelActivityArgumentHelper.IsValidRange(sourceRange))
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.InvalidRangeException);
            }

            if (destinationRange.IsClipboardPlaceholder() && sourceRange.IsClipboardPlaceholder())
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.SourceAndDestinationAreTheSameExceptions);
            }
        }

        /// <summary>
        /// The destination is tested first, so a placeholder there always means copy-to-clipboard.
        /// The flags cross over on the way through: ExcludeHeaders reaches CopyPaste as
        /// excludeSourceHeaders, and ExcludeHeaderFromSourceTable reaches it as
        /// excludeSourceTableHeaders, because the call below swaps the two arguments back.
        /// Transpose is used only on the range-to-range path, and options only on the two paste
        /// paths.
        /// </summary>
        internal static void CopyPasteRangeInternal(
            IReadWriteRangeRef destinationRange,
            IReadRangeRef sourceRange,
            bool excludeSourceHeaders,
            bool excludeDestinationHeaders,
            bool transpose,
            CopyPasteRangeOptions options)
        {
            if (destinationRange.IsClipboardPlaceholder())
            {
                CopyToClipboard(sourceRange);
            }
            else if (sourceRange.IsClipboardPlaceholder())
            {
                PasteFromClipboard(destinationRange, options);
            }
            else
            {
                CopyPaste(sourceRange, destinationRange, transpose, excludeDestinationHeaders, excludeSourceHeaders, options);
            }
        }

        /// <summary>
        /// The wrapper is created on the destination's own worksheet at the resolved paste address.
        /// </summary>
        private static void PasteFromClipboard(IReadWriteRangeRef destinationRange, CopyPasteRangeOptions options)
        {
            var destinationAddress = GetPasteAddress(destinationRange);
            var destinationWorkbook = destinationRange.AsInternal().Parent.GetWorkbook();
            using var createdDestinationWrapperRange =
                destinationWorkbook.CreateRange(destinationRange.Worksheet, destinationAddress);
            // Whether the clipboard holds an image is read here, on a single-threaded apartment
            // thread, right before pasting.
            destinationWorkbook.PasteFromCliboard(createdDestinationWrapperRange, options, ClipboardContainsImage());
        }

        /// <summary>
        /// The clipboard is queried on a new thread set to a single-threaded apartment, because the
        /// WPF Clipboard class requires STA and this method runs on a thread-pool thread under
        /// Task.Run. Join blocks until that thread ends, so result and error are read only after it
        /// has written them.
        /// </summary>
        private static bool ClipboardContainsImage()
        {
            var result = false;
            Exception error = null;
            // A failure is handed back to the caller, because one left on this thread would end
            // the process.
            var thread = new Thread(() =>
            {
                try { result = Clipboard.ContainsImage(); }
                catch (Exception e) { error = e; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error != null)
            {
                // Rethrowing through ExceptionDispatchInfo keeps the clipboard failure's original
                // stack trace.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        /// <summary>
        /// The builder applies both header flags. It requests intersection with the used range only
        /// when the destination address is a single cell. It switches on smart extension only for
        /// table sources.
        /// </summary>
        private static void CopyPaste(IReadRangeRef sourceRange, IReadWriteRangeRef destinationRange, bool transpose, bool excludeSourceHeaders, bool excludeSourceTableHeaders, CopyPasteRangeOptions pasteOptions)
        {
            var destinationAddress = GetPasteAddress(destinationRange);
            var sourceWorkbook = sourceRange.AsInternal().Parent.GetWorkbook();
            var destinationWorkbook = destinationRange.AsInternal().Parent.GetWorkbook();

            var rangeInfo = sourceRange.GetExcelRangeInfo();

            using var sourceWrapperRange = sourceWorkbook.CreateRangeBuilder(rangeInfo)
                .WithSkipHeaders(excludeSourceHeaders, excludeSourceTableHeaders)
                .WithUsedRangeIntersection(destinationRange.Address.IsSingleCell())
                .WithSmartExtendRange(rangeInfo.Type == ExcelRangeType.Table, excludeSourceHeaders)
                .Build();

            // When Build yields the default value, nothing is pasted and no error is raised.
            if (sourceWrapperRange != default)
            {
                destinationWorkbook.CopyPasteRange(sourceWrapperRange, destinationRange.Worksheet, destinationAddress, transpose, pasteOptions);
            }
        }

        /// <summary>
        /// The source is copied exactly at its given address, with none of the header trimming or
        /// range building that CopyPaste applies.
        /// </summary>
        private static void CopyToClipboard(IReadRangeRef sourceRange)
        {
            var excelProcess = sourceRange.AsInternal().Parent.GetWorkbook();
            using var sourceWrapperRange = excelProcess.CreateRange(sourceRange.Worksheet, sourceRange.Address);
            excelProcess.CopyRange(sourceWrapperRange);
        }

        /// <summary>
        /// A destination that covers the whole sheet becomes the first column name joined to the
        /// first row index, which is a single top-left cell. Any other address is returned
        /// unchanged.
        /// </summary>
        private static string GetPasteAddress(IReadWriteRangeRef destinationRange)
        {
            var destAddress = destinationRange.Address;
            if (destinationRange.CoversTheEntireSheet())
            {
                destAddress = $"{ExcelConstants.FirstColumnName}{ExcelConstants.FirstRowIndex}";
            }

            return destAddress;
        }
    }
}
