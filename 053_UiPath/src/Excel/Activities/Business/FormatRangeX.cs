/*
 * Applies a number format, alignment and font settings to a range. CacheMetadata reports an error
 * at design time when no Format is set. ExecuteAsync checks the range and the format again, then
 * runs FormatRangeInternal on a worker task. FormatRangeInternal turns the format into a string
 * using the workbook's decimal and thousands separators, then hands that string, the format's
 * UseLocal flag, the alignment and the font to SetFormatAndStyle in a single call.
 */
using UiPath.Excel.Activities.Properties;
using System.Threading.Tasks;
using UiPath.Excel.Activities.QuickHandle;
using System.Activities;
using System.ComponentModel;
using System;
using System.Threading;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class FormatRangeX : ExcelBusinessActivity
    {
        #region Constructors

        #endregion


        #region Properties

        /// <summary>
        /// Gets or sets the excel range to format.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName("SourceRange")]
        [RequiredArgument]
        public InArgument<IReadRangeRef> Range { get; set; }

        /// <summary>
        /// Defaults to GeneralFormat, so a range formatted without choosing a format receives the
        /// "General" code.
        /// </summary>
        [Browsable(false)]
        public ICellFormat Format { get; set; } = new GeneralFormat();

        /// <summary>
        /// Gets or sets the cell alignment options.
        /// </summary>
        [Browsable(false)]
        public AlignmentOptions Alignment { get; set; }

        /// <summary>
        /// Gets or sets the font options - bold, italic, underline, color, name, size
        /// </summary>
        [Browsable(false)]
        public FontOptions Font { get; set; }
        #endregion


        #region Protected Methods

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = Range.Get(context);
            // Format can be set to null after design time, so both arguments are checked again
            // here before any work starts.
            CheckParams(range, Format);
            await Task.Run(() => { FormatRangeInternal(range, Format, Alignment, Font); }, cancellationToken);
            // The activity has no outputs, so the completion delegate does nothing.
            return delegate { return; };
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if(Format == null)
            {
                metadata.AddValidationError(Resources.FormatRangeX_FormatValidationError);
            }
        }

        #endregion
        
        #region Internal Methods

        internal static void CheckParams(IReadRangeRef range, ICellFormat format)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }
            if (format == null)
            {
                throw new ArgumentNullException("format");
            }
        }

        internal static void FormatRangeInternal(IReadRangeRef range, ICellFormat format, AlignmentOptions alignment, FontOptions font)
        {
            var workbook = range.AsInternal().Parent.GetWorkbook();
            // The separators come from the workbook, so the same format can render differently.
            // For example, a NumberFormat with 2 places and a thousands separator gives "#.##0,00"
            // when the workbook uses '.' for thousands and ',' for decimals.
            var formatParams = new ExcelFormatParameters(workbook.DecimalSeparator, workbook.ThousandsSeparator);
            workbook.SetFormatAndStyle(range.Worksheet, range.Address, format.ToExcelString(formatParams), format.UseLocal, alignment, font);
        }

        #endregion
    }
}
