/*
 * Reads the Workbook argument on the workflow thread, then calls its CloseWorkbook on a
 * default-scheduler task that also serves as the async result. A continuation hands the finished
 * task to the runtime callback, and EndExecute waits on it so any error raised while closing
 * becomes the activity's exception.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Closes the workbook on a background task so the workflow thread is not held while the
    /// workbook shuts down.
    /// </summary>
    public class CloseWorkbook : AsyncCodeActivity
    {
        [Category("Use Workbook")]
        [RequiredArgument]
        public InArgument<Workbook> Workbook { get; set; }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // The argument is read here, before the task starts, because the context is only
            // usable during BeginExecute.
            var workbook = Workbook.Get(context);
            // Passing state makes it the task's AsyncState, which lets the task stand in as the
            // IAsyncResult the runtime expects.
            var task = Task.Factory.StartNew(s => workbook.CloseWorkbook(), state, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            if (callback != null)
            {
                task.ContinueWith(t => callback(t), TaskScheduler.Default);
            }
            return task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            ((Task)result).GetAwaiter().GetResult();
        }
    }
}
