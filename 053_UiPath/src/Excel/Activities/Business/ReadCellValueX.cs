/*
 * Reads a cell either as its display value or as its stored value, and returns it through an
 * untyped output. ExecuteAsync validates the cell and reads it on a worker task using the
 * GetFormattedText choice. The result is written to SaveTo in the resume callback.
 */
using System;
using System.ComponentModel;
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
    public class ReadCellValueX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.ReadCellValueX_CellDisplayName))]
        [RequiredArgument]
        public InArgument<IReadCellRef> Cell { get; set; }

        [LocalizedCategory("Options"), LocalizedDisplayName(nameof(Resources.ReadCellValueX_GetFormattedText))]
        public bool GetFormattedText { get; set; } = true;

        [LocalizedCategory("Output"), LocalizedDisplayName(nameof(Resources.ReadCellValueX_SaveToDisplayName))]
        public OutArgument SaveTo { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // SaveTo has no fixed type, so after the base pass it is registered explicitly as an
            // Out argument.
            ActivityArgumentHelper.AddNonGenericArgumentToMetadata(SaveTo, nameof(SaveTo), metadata, ArgumentDirection.Out);
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var cell = Cell.Get(context);
            CheckParams(cell);

            object retrievedValue = null;
            await Task.Run(() =>
            {
                retrievedValue =
                    ReadCellValueInternal(cell, GetFormattedText);
            }, cancellationToken);

            return (resumeContext) =>
            {
                ActivityArgumentHelper.SetArgumentResult(SaveTo, resumeContext, retrievedValue);
            };
        }

        internal static void CheckParams(IReadCellRef cell)
        {
            if (!ExcelActivityArgumentHelper.IsValidExcelCellRef(cell))
            {
                throw new ArgumentNullException(string.Format(Resources.CellArgumentInvalid, Resources.Cell));
            }
        }

        internal static object ReadCellValueInternal(IReadCellRef cell, bool getFormattedText)
        {
            if (cell is ExcelValue excelValue)
            {
                // The flag selects OriginalDisplayValue when set, and otherwise OriginalValue is
                // returned.
                return getFormattedText ? excelValue?.OriginalDisplayValue : excelValue?.OriginalValue;
            }

            // A reference that is not an ExcelValue throws here, unlike the formula reader, which
            // returns null for it.
            throw new ArgumentException(Resources.InvalidCellContentException);
        }
    }
}
