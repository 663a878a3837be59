/*
 * Opens a workbook from a path and optional password and returns it through the Workbook output.
 * Execute picks the backing: an Excel application session when UseExcelApplication is set or the
 * extension is ".xls", otherwise a file-based WorkbookFile. BeginExecute runs that choice on a
 * default-scheduler task, and EndExecute takes the task's result.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    public class OpenWorkbook : AsyncCodeActivity
    {
        [Category("File")]
        [RequiredArgument]
        public InArgument<string> WorkbookPath { get; set; }

        [Category("File")]
        public InArgument<string> Password { get; set; }

        [Category("Output")]
        public OutArgument<Workbook> Workbook { get; set; }

        [Category("Open")]
        public bool UseExcelApplication { get; set; }

        protected Workbook Execute(string workbookPath, string password)
        {
            // The extension comparison is ordinal and case-sensitive, so "Book.XLS" takes the
            // WorkbookFile branch; when UseExcelApplication is false, a null path gives a null
            // extension and this call throws.
            if (UseExcelApplication || Path.GetExtension(workbookPath).Equals(".xls"))
            {
                return WorkbookApplication.AttachOrCreateNew(new WorkbookArguments()
                { Path = workbookPath, Password = password });
            }
            return new WorkbookFile(workbookPath, password, true);
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // Arguments are read before the task starts because the context cannot be used from
            // the background thread.
            var workbookPath = WorkbookPath.Get(context);
            var password = Password.Get(context);
            Func<Workbook> action = () => Execute(workbookPath, password);
            var task = Task.Factory.StartNew(s => action(), state, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            if (callback != null)
            {
                task.ContinueWith(t => callback(t), TaskScheduler.Default);
            }
            return task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            // Getting the result rethrows any exception raised while opening, so the activity faults
            // instead of setting the output.
            Workbook workbook = ((Task<Workbook>)result).GetAwaiter().GetResult();
            Workbook.Set(context, workbook);
        }
    }
}
