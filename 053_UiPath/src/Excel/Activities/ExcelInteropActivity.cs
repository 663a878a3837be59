using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.API;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Base for the classic activities that run inside an Excel Application Scope: each acts on the
    /// scope's workbook, on the sheet named by SheetName, and hands its result back on the workflow
    /// thread.
    /// </summary>
    public abstract class ExcelInteropActivity<T> : AsyncCodeActivity
    {
        protected const string DefaultSheetName = "Sheet1";

        /// <summary>
        /// Set by writing activities so that a missing sheet is created instead of raising an error.
        /// </summary>
        protected bool CreateNew;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("SheetNameDisplayName")]
        [DefaultValue(DefaultSheetName)]
        public InArgument<string> SheetName { get; set; }

        protected abstract Task<T> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook);

        protected abstract void SetResult(AsyncCodeActivityContext context, T result);

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var workbook = context.DataContext.GetWorkbookApplication();
            var sheetName = SheetName?.Get(context);
            if (!string.IsNullOrEmpty(sheetName))
            {
                workbook.SetSheet(sheetName, CreateNew);
            }

            var completion = new TaskCompletionSource<T>(state);
            ExecuteAsync(context, workbook).ContinueWith(t =>
            {
                if (t.IsFaulted) completion.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) completion.TrySetCanceled();
                else completion.TrySetResult(t.Result);
                callback?.Invoke(completion.Task);
            });
            return completion.Task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = (Task<T>)result;
            if (task.IsFaulted)
            {
                throw task.Exception.InnerException;
            }

            if (task.IsCanceled)
            {
                context.MarkCanceled();
                return;
            }

            SetResult(context, task.Result);
        }
    }
}
