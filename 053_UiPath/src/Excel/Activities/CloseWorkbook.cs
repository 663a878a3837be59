using System;
using System.Activities;
using System.ComponentModel;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Closes the workbook on a background delegate so the workflow thread is not held while the
    /// workbook shuts down.
    /// </summary>
    public class CloseWorkbook : AsyncCodeActivity
    {
        [Category("Use Workbook")]
        [RequiredArgument]
        public InArgument<Workbook> Workbook { get; set; }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var workbook = Workbook.Get(context);
            Action action = () => workbook.CloseWorkbook();
            // EndExecute reads the delegate back from UserState to finish this same call.
            context.UserState = action;
            return action.BeginInvoke(callback, state);
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var action = (Action)context.UserState;
            action.EndInvoke(result);
        }
    }
}
