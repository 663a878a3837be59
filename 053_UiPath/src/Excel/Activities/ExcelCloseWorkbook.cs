using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Close an existing Excel application object
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelCloseWorkbook : AsyncCodeActivity
    {
        /// <summary>
        /// The workbook to close
        /// </summary>
        [LocalizedCategory("Target")]
        [LocalizedDisplayName("WorkbookDisplayName")]
        [RequiredArgument]
        public InArgument<WorkbookApplication> Workbook { get; set; }

        /// <summary>
        /// ForceClose runs on a pool thread and the callback fires only after the result is
        /// recorded on the returned task.
        /// </summary>
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var excelWorkbook = Workbook.Get(context);

            // build a task that notifies from another thread when the excel work is finished
            // (AsyncCodeActivity does not notify activity completion when using Task.Run or similar)
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>(state);

            Task.Run(() => excelWorkbook.ForceClose()).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // All inner exceptions are kept; EndExecute rethrows only the first.
                    tcs.TrySetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    tcs.TrySetCanceled();
                }
                else
                {
                    tcs.TrySetResult(null);
                }

                // The callback is invoked in every case, including after failure, so the runtime
                // always reaches EndExecute.
                callback?.Invoke(tcs.Task);
            });

            return tcs.Task;
        }

        /// <summary>
        /// A cancellation request is honoured only after ForceClose has finished; the close is not
        /// stopped midway.
        /// </summary>
        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var t = result as Task;
            if (t.IsFaulted)
            {
                throw t.Exception.InnerException;
            }
            else if (t.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
            }
        }
    }
}
