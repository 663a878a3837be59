using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;
using UiPath.Shared.Activities;
using UiPath.Excel.Activities.Business;
using static UiPath.Excel.Activities.API.WorkbookExtensions;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Invokes the specified VBA code.
    /// </summary>
#if NETFRAMEWORK
    [Designer(typeof(InvokeVBADesigner))]
#endif
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class InvokeVBA : AsyncCodeActivity
    {
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.EntryMethodNameDisplayName))]
        [RequiredArgument]
        [DefaultValue("Main")]
        public InArgument<string> EntryMethodName { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.CodeFilePathDisplayName))]
        [RequiredArgument]
        public InArgument<string> CodeFilePath { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.EntryMethodParametersDisplayName))]
        [DefaultValue(null)]
        public InArgument<IEnumerable<object>> EntryMethodParameters { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.OutputValueDisplayName))]
        public OutArgument<object> OutputValue { get; set; }

        public InvokeVBA()
        {
            EntryMethodName = new InArgument<string>("Main");
            Constraints.Add(ActivityConstraints.GetCheckParentConstraint<InvokeVBA>(
                    new string[] { nameof(ExcelApplicationScope), nameof(ExcelApplicationCard) },
                    string.Format(Resources.ValidationMessageParents,
                        nameof(ExcelApplicationScope), nameof(ExcelApplicationCard))));
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var session = context.DataContext.GetWorkbookApplication();
            var codeFilePath = CodeFilePath.Get(context);
            var entryMethodname = EntryMethodName.Get(context);
            var entryMethodParameters = EntryMethodParameters.Get(context);

            Task<object> task = Task.Run(() =>
            {
                return session.InvokeVBA(codeFilePath, entryMethodname, entryMethodParameters);
            });

            var tacs = new TaskCompletionSource<object>(state);

            task.ContinueWith(t =>
            {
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

                if (callback != null)
                {
                    callback(tacs.Task);
                }
            });
            return tacs.Task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            Task<object> t = (Task<object>)result;

            if (t.IsFaulted)
            {
                throw t.Exception.InnerException;
            }

            if (t.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
                return;
            }

            OutputValue.Set(context, t.Result);
        }
    }
}
