using System;
using System.Activities;
using System.ComponentModel;
using System.IO;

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
            // Paths ending in ".xls" always go through the Excel application, whatever
            // UseExcelApplication says. The check is case-sensitive, so ".XLS" falls through to
            // the file-based workbook.
            if (UseExcelApplication || Path.GetExtension(workbookPath).Equals(".xls"))
            {
                return WorkbookApplication.AttachOrCreateNew(new WorkbookArguments()
                { Path = workbookPath, Password = password });
            }
            // The file-based workbook is used for every other extension when UseExcelApplication
            // is false.
            return new WorkbookFile(workbookPath, password, true);
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var workbookPath = WorkbookPath.Get(context);
            var password = Password.Get(context);
            Func<Workbook> action = () => Execute(workbookPath, password);
            context.UserState = action;
            // Opening runs on a background delegate. The workbook reaches the Workbook output only
            // in EndExecute.
            return action.BeginInvoke(callback, state);
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var action = (Func<Workbook>)context.UserState;
            // EndInvoke rethrows any exception raised while opening, so the activity faults
            // instead of setting the output.
            Workbook workbook = action.EndInvoke(result);
            Workbook.Set(context, workbook);
        }
    }
}
