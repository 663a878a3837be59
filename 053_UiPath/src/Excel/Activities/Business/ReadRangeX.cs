/*
 * Reads a worksheet range into a DataTable. ExecuteAsync validates the range with CheckParams.
 * ReadRangeInternal then runs on a worker task and calls the range's own ReadAsDataTable with the
 * header, visible-only and formatting options. The table is set on SaveTo in the resume callback.
 * Headers and visible-only reading are on by default, and a null ReadFormatting is passed through
 * unchanged.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class ReadRangeX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.ReadRangeX_RangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> Range { get; set; }

        [LocalizedCategory("Options"), LocalizedDisplayName(nameof(Resources.HasHeadersDisplayName))]
        [DefaultValue(true)]
        public bool HasHeaders { get; set; } = true;

        [LocalizedCategory("Options"), LocalizedDisplayName(nameof(Resources.ReadRangeX_VisibleOnlyDisplayName))]
        [DefaultValue(true)]
        public bool VisibleOnly { get; set; } = true;

        [LocalizedCategory("Options"), LocalizedDisplayName(nameof(Resources.ReadFormatting))]
        [DefaultValue(null)]
        public ReadFormattingOptions? ReadFormatting { get; set; }

        [LocalizedCategory("Output"), LocalizedDisplayName(nameof(Resources.ReadRangeX_SaveToDisplayName))]
        public OutArgument<DataTable> SaveTo { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = Range.Get(context);
            CheckParams(range);

            // The worker lambda fills this, and the resume callback reads it after the await.
            DataTable retrievedDataTable = null;
            await Task.Run(() =>
            {
                retrievedDataTable =
                    ReadRangeInternal(range,
                                      HasHeaders,
                                      VisibleOnly,
                                      ReadFormatting);
            }, cancellationToken);

            return (resumeContext) =>
            {
                SaveTo.Set(resumeContext, retrievedDataTable);
            };
        }

        internal static void CheckParams(IReadRangeRef range)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }
        }

        internal static DataTable ReadRangeInternal(IReadRangeRef range,
                                                    bool hasHeaders,
                                                    bool visibleOnly,
                                                    ReadFormattingOptions? readFormatting)
        {
            // Even without CheckParams a null range throws, but here with the invalid-content
            // message instead of the invalid-range one.
            if (range == null)
            {
                throw new ArgumentException(Resources.InvalidRangeContentException);
            }

            // The two fixed arguments, false and true, are not exposed as options, so every read
            // passes the same values for them.
            return range.ReadAsDataTable(hasHeaders,
                                         false,
                                         visibleOnly,
                                         true,
                                         readFormatting);
        }
    }
}
