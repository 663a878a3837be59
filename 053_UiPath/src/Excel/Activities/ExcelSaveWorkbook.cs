using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Activities.Business;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Saves an existing Excel workbook.
    /// </summary>
#if NETFRAMEWORK
    [Designer(typeof(ExcelSaveWorkbookDesigner))]
#endif

    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelSaveWorkbook : AsyncCodeActivity
    {
        public ExcelSaveWorkbook()
        {
            Constraints.Add(ActivityConstraints.GetCheckParentConstraint<ExcelSaveWorkbook>(
                new string[]
                {
                    nameof(ExcelApplicationScope), nameof(ExcelApplicationCard)
                },
                string.Format(Resources.ValidationMessageParents,
                        nameof(ExcelApplicationScope), nameof(ExcelApplicationCard))));
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {

            var session = context.DataContext.GetWorkbookApplication();
            var task = Task.Run(() =>
            {
                session.SaveWorkbook();
                return true;
            });

            var tacs = new TaskCompletionSource<object>(state);

            task.ContinueWith(t =>
            {
                session.CloseSheet();

                if (t.IsFaulted)
                {
                    tacs.TrySetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    tacs.TrySetCanceled();
                }
                else
                {
                    tacs.TrySetResult(t.Result);
                }

                callback?.Invoke(tacs.Task);
            });

            return tacs.Task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            Task t = (Task)result;

            if (t.IsFaulted)
            {
                throw t.Exception.InnerException;
            }

            if (t.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
                return;
            }
        }
    }
}
