using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Business;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;
using UiPath.Shared.Activities;
using static UiPath.Excel.Activities.API.WorkbookExtensions;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Runs the specified Macro.
    /// </summary>
#if NETFRAMEWORK
    [Designer(typeof(ExecuteMacroDesigner))]
#endif

    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExecuteMacro : AsyncCodeActivity
    {

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.MacroNameDisplayName))]
        [RequiredArgument]
        public InArgument<string> MacroName { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.MacroParametersDisplayName))]
        [DefaultValue(null)]
        public InArgument<System.Collections.Generic.IEnumerable<object>> MacroParameters { get; set; }

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.MacroOutputDisplayName))]
        public OutArgument<object> MacroOutput { get; set; }

        [LocalizedCategory(nameof(Resources.Common))]
        [LocalizedDisplayName(nameof(Resources.ContinueOnErrorDisplayName))]
        public InArgument<bool> ContinueOnError
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the existing Excel Workbook.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        public InArgument<Workbook> Workbook { get; set; }

        [Browsable(false)]

        [DefaultValue(null)]
        public InArgument<string> WorkbookPath { get; set; }

        [Browsable(false)]

        [DefaultValue(null)]
        public InArgument<string> Password { get; set; }

        public ExecuteMacro()
        {
            Constraints.Add(ActivityConstraints.GetCheckParentConstraint<ExecuteMacro>(
                    new string[] { nameof(ExcelApplicationScope), nameof(ExcelApplicationCard) },
                    string.Format(Resources.ValidationMessageParents,
                        nameof(ExcelApplicationScope), nameof(ExcelApplicationCard))));
        }


        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var macroName = MacroName.Get(context);
            var macroParameters = MacroParameters.Get(context);

            var workbook = Workbook.Get(context);

            if (workbook == null && Workbook.Get(context) != null)
            {
                throw new ExcelException("You need to open the file using Excel Application");
            }

            if (workbook == null)
            {
                workbook = context.DataContext.GetWorkbookApplication();
            }

            if (workbook == null)
            {
                workbook = WorkbookApplication.AttachOrCreateNew(new WorkbookArguments()
                { Path = WorkbookPath.Get(context), Password = Password.Get(context) });
            }

            Task<object> task = Task.Run(() =>
            {
                return workbook.RunMacro(macroName, macroParameters);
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

            MacroOutput.Set(context, t.Result);
        }
    }
}
