/*
 * Reads one cell's value and hands it to an untyped output argument. PrepareBeginExecute caches
 * the cell address. ExecuteAsync checks that address and reads the raw value on a background task.
 * SetResult then assigns the value, converting it when the bound variable's type rejects it.
 * CacheMetadata gives the Result argument the type of whatever the designer bound to it.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class ReadCell : WorkbookActivity<object>
    {
        // In designer
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CellDisplayName))]
        [LocalizedDescription(nameof(Resources.ReadCellCellDescription))]
        [RequiredArgument]
        [DefaultValue("A1")]
        public InArgument<string> Cell { get; set; }

        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.PreserveFormatDisplayName))]
        [LocalizedDescription(nameof(Resources.PreserveFormatDescription))]
        [DefaultValue(false)]
        public bool PreserveFormat { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.ResultDisplayName))]
        [LocalizedDescription(nameof(Resources.ReadCellResultDescription))]
        public OutArgument Result { get; set; }

        // Variables
        string _cell;

        public ReadCell()
        {
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // If Result is unbound, the runtime argument falls back to object. Otherwise it takes
            // the bound argument's type, for example string.
            var resultType = typeof(object);
            if (this.Result != null)
                resultType = Result.ArgumentType;
            var resultArgument = new RuntimeArgument("Result", resultType, ArgumentDirection.Out);
            metadata.Bind(Result, resultArgument);
            metadata.AddArgument(resultArgument);
        }

        protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            CheckParams(_cell);
            return Task.Run(() => ReadCellInternal(workbook, _cell, PreserveFormat));
        }

        protected override void SetResult(AsyncCodeActivityContext context, object result)
        {
            try
            {
                // Nothing is written when Result has no expression bound, so an unused output
                // costs nothing.
                if (Result != null && Result.Expression != null)
                {
                    try
                    {
                        // If direct assignment throws InvalidOperationException, the value is run
                        // through the TypeDescriptor converter for the target type and assigned
                        // again. For a string target, for example, the converter turns the object
                        // into a string.
                        Result.Set(context, result);
                    }
                    catch (InvalidOperationException)
                    {
                        //To solve the problem if workflow input/output type is a string while activity generated values are objects

                        Result.Set(context, TypeDescriptor.GetConverter(Result.ArgumentType).ConvertFrom(result));
                    }
                }
            }
            catch (OperationCanceledException)
            {
                // A cancellation raised while the result is being set marks the activity as
                // canceled instead of faulting it.
                context.MarkCanceled();
            }
        }

        internal static void CheckParams(string cell)
        {
            // A null or empty address is rejected before the workbook is read.
            if (string.IsNullOrEmpty(cell))
            {
                throw new ArgumentException(string.Format(Resources.CellArgumentInvalid, Resources.Cell));
            }
        }

        /// <summary>
        /// The value is read as object, so no conversion is applied here. PreserveFormat is passed
        /// straight through to the workbook.
        /// </summary>
        internal static object ReadCellInternal(Workbook workbook, string cell, bool preserveFormat)
        {
            //We are not caring about any special types, we want raw values
            return workbook.ReadCell<object>(cell, preserveFormat);
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _cell = this.Cell.Get(context);
        }
    }
}
