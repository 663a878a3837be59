/*
 * This is the base class for the classic workbook activities, plus a helper that opens the
 * workbook they work on. BeginExecute reads the shared arguments and lets the derived class copy
 * its own through PrepareBeginExecute. It then clones the activity, resolves an IResource to a
 * local file when no path is given, opens the workbook, and runs the derived ExecuteAsync on the
 * clone. The outcome is forwarded into a TaskCompletionSource whose task is also the IAsyncResult.
 * EndExecute turns that task into a rethrown exception, a cancel mark or a SetResult call, and
 * sends telemetry in each case. A CancellationTokenSource kept in context.UserState connects
 * Cancel to the running chain.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.ResourceHandling;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Telemetry.Services;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Derived classes supply three methods. BeginExecute calls PrepareBeginExecute and
    /// ExecuteAsync in that order, and EndExecute calls SetResult once the task has succeeded.
    /// </summary>
    [ToolboxItemFilter("Development")]
    public abstract class WorkbookActivity<T> : AsyncCodeActivity
    {
        /// <summary>
        /// This is assigned at the start of each BeginExecute. EndExecute uses it to report
        /// success, cancellation or failure.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal ITelemetryOperationWrapper TelemetryOperation { get; private set; }

        /// <summary>
        /// This is passed to workbook construction and to SetSheet. WriteCell and WriteRange set it
        /// to true, while the read activities leave it false.
        /// </summary>
        protected bool CreateNew;

        /// <summary>
        /// WorkbookPath, WorkbookPathResource and Workbook sit in separate overload groups, so the
        /// designer validates that exactly one of them is configured.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("WorkbookLocalPathDisplayName")]
        [MetadataInfo(Key = "LinkedToResourceProperty", Value = nameof(Workbook))]
        [OverloadGroup("File")]
        [RequiredArgument]
        public InArgument<string> WorkbookPath { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("WorkbookResourceDisplayName")]
        [MetadataInfo(Key = "LinkedToResourceProperty", Value = nameof(Workbook))]
        [OverloadGroup("FileResource")]
        [RequiredArgument]
        public InArgument<IResource> WorkbookPathResource { get; set; }

        [Category("Use Workbook")]
        [OverloadGroup("Use Workbook")]
        [DefaultValue(null)]
        public InArgument<Workbook> Workbook { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("PasswordDisplayName")]
        [DefaultValue(null)]
        public InArgument<string> Password { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("SheetNameDisplayName")]
        [RequiredArgument]
        [DefaultValue("Sheet1")]
        public InArgument<string> SheetName { get; set; }

        protected abstract void PrepareBeginExecute(AsyncCodeActivityContext context);

        protected abstract Task<T> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook);

        protected abstract void SetResult(AsyncCodeActivityContext context, T result);

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            // If none of the three workbook sources is set, a validation error is reported instead
            // of letting the activity fail at run time.
            if (Workbook == null && WorkbookPath == null && WorkbookPathResource == null)
            {
                metadata.AddValidationError(string.Format(Excel.Activities.Properties.UiPath_Excel_Activities.WorkbookPathNotSupplied, Excel.Activities.Properties.UiPath_Excel_Activities.WorkbookPath));
            }

            // A configured path or resource takes precedence, and any Workbook argument is
            // cleared.
            if (WorkbookPath != null || WorkbookPathResource != null)
            {
                if (Workbook != null)
                {
                    Workbook = null;
                }
            }

            // The password is used only when a workbook is built from a path, so it is discarded
            // while a Workbook argument is kept.
            if (Workbook != null && Password != null)
            {
                Password = null;
            }

            base.CacheMetadata(metadata);
        }

        /// <summary>
        /// This cancels the token stored by BeginExecute, so resolution and both continuations
        /// observe the cancellation, and then disposes the source.
        /// </summary>
        protected override void Cancel(AsyncCodeActivityContext context)
        {
            var cancellationTokenSource = context.UserState as CancellationTokenSource;
            cancellationTokenSource?.Cancel();

            cancellationTokenSource?.Dispose();

            base.Cancel(context);
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            TelemetryOperation = RuntimeTelemetryService.CreateExecutionOperation(this, context, null);

            try
            {
                // An existing source in UserState is reused; otherwise a new one is stored there
                // so that Cancel and EndExecute can reach it.
                var cancellationTokenSource = context.UserState as CancellationTokenSource;
                if (cancellationTokenSource == null)
                {
                    cancellationTokenSource = new CancellationTokenSource();
                    context.UserState = cancellationTokenSource;
                }

                var cancellationToken = cancellationTokenSource.Token;

                // The base arguments are read here, once. The continuations below use these locals
                // and never read them from the context.
                string sheetName = SheetName.Get(context);
                string password = Password.Get(context);
                // get the value of the workbook path argument from the context
                string? workbookPath = WorkbookPath.Get(context);
                IResource? workbookResource = WorkbookPathResource.Get(context);
                Workbook? workbookFromContext = Workbook.Get(context);

                // Derived arguments are read here on the workflow thread, before any continuation
                // runs off it. The operation runs on a copy taken now, so it keeps this run's
                // values when a concurrent run of the same activity sets the fields again.
                PrepareBeginExecute(context);
                // MemberwiseClone is shallow. The clone gets its own copies of the fields but
                // shares the objects they refer to, such as arguments and DataTable instances.
                var run = (WorkbookActivity<T>)MemberwiseClone();

                // resolve workbook path
                Task resolveTask = Task.CompletedTask;
                // This stays null when WorkbookPath has a value. It then adds nothing to the path
                // passed to InitializeWorkBook.
                ILocalResource? localResource = null;

                // resolve resource only if workbook path is not already set
                if (workbookPath is null)
                {
                    // A resource is turned into a local one only when the path argument evaluated
                    // to null. A null resource leaves resolveTask already completed.
                    localResource = workbookResource?.ToLocalResource();
                    // resolve local resource if its not null
                    if (localResource is not null)
                    {
                        // start resolving the resource
                        resolveTask = localResource.ResolveAsync(false, cancellationToken) ?? Task.CompletedTask;
                    }
                }

                // task will complete it's execution when all tasks are completed
                var tacs = new TaskCompletionSource<T>(state);
                // The first continuation runs whatever the resolution's outcome. A fault is
                // rethrown, a cancel becomes an already-canceled task, and otherwise the workbook
                // is opened and the clone's ExecuteAsync task is returned. Unwrap then hands that
                // inner task to the second continuation, which copies its fault, cancellation or
                // result into tacs.
                _ = resolveTask.ContinueWith(t =>
                     {
                         // Check if the task has faulted
                         if (t.IsFaulted)
                         {
                             // Throwing here faults the continuation, and the second continuation
                             // passes that fault into tacs.
                             throw t.Exception;
                         }
                         // Check if the task has been canceled or a cancellation has been requested
                         if (t.IsCanceled || cancellationToken.IsCancellationRequested)
                         {
                             // Create a new task completion source to handle the cancellation
                             var tacsResume = new TaskCompletionSource<T>(state);
                             // Set the task as canceled
                             tacsResume.SetCanceled();
                             // This returns a canceled task instead of throwing, so the second
                             // continuation takes its cancellation branch.
                             return tacsResume.Task;
                         }

                         // Initialize workbook from the workbook path or local resource
                         Workbook? workbook = WorkbookUtils.InitializeWorkBook(workbookFromContext, workbookPath ?? localResource?.LocalPath, sheetName, password, CreateNew);

                         // Execute workbook operation asynchronously and resume execution
                         return run.ExecuteAsync(context, workbook);
                     }).Unwrap().ContinueWith(t =>
                     {
                         // Check if the task has faulted
                         if (t.IsFaulted)
                         {
                             // Set the exception in the task completion source
                             _ = tacs.TrySetException(t.Exception!.InnerExceptions);
                         }
                         // Check if the task has been canceled or a cancellation has been requested
                         else if (t.IsCanceled || cancellationToken.IsCancellationRequested)
                         {
                             // Set the task as canceled
                             _ = tacs.TrySetCanceled();
                         }
                         else
                         {
                             // Set the task as resumed with its result
                             _ = tacs.TrySetResult(t.Result);
                         }

                         // The runtime receives the same task that BeginExecute returned and
                         // passes it back to EndExecute.
                         callback?.Invoke(tacs.Task);
                     });

                // tacs was created with state, so this task's AsyncState carries the caller's
                // state object as the IAsyncResult requires.
                return tacs.Task;
            }
            catch (Exception ex)
            {
                // This reports only failures raised synchronously while the chain is being set up.
                // Failures inside the chain reach EndExecute.
                TelemetryOperation?.SendWithException(ex);
                throw;
            }
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            try
            {
                // Cast result to task and complete execution
                var task = result as Task<T>;

                // The AggregateException is unwrapped, and its first inner exception is rethrown
                // to the workflow.
                if (task!.IsFaulted)
                {
                    throw task.Exception!.InnerException;
                }

                // Cancellation is reported only when the runtime requested it. A task canceled
                // otherwise reaches task.Result, which throws, and is handled as a failure.
                if (task!.IsCanceled && context.IsCancellationRequested)
                {
                    context.MarkCanceled();
                    TelemetryOperation?.Send();
                    return;
                }

                SetResult(context, task.Result);
                TelemetryOperation?.Send();
            }
            catch (Exception ex)
            {
                TelemetryOperation?.SendWithException(ex);
                throw;
            }
            finally
            {
                (context.UserState as CancellationTokenSource)?.Dispose();
            }
        }
    }

    /// <summary>
    /// Selects and opens the Workbook implementation for a run.
    /// </summary>
    internal static class WorkbookUtils
    {
        /// <summary>
        /// The extension test ignores case. For example, Report.XLS goes to WorkbookFileXls and
        /// report.xlsx to WorkbookFile; the password is passed only to WorkbookFile.
        /// </summary>
        internal static Workbook ConstructWorkbook(string path, string password, bool createNew)
        {
            if (Path.GetExtension(path).Equals(".xls", StringComparison.InvariantCultureIgnoreCase))
            {
                return new WorkbookFileXls(path, createNew);
            }

            return new WorkbookFile(path, password, createNew);
        }

        /// <summary>
        /// A non-empty path always builds a new workbook, and wb is ignored. Only a null or empty
        /// path falls back to wb, and if that is null as well an ArgumentException is thrown. The
        /// sheet is then set with createNew.
        /// </summary>
        internal static Workbook InitializeWorkBook(Workbook wb, string path, string sheetName, string password, bool createNew)
        {
            Workbook workbook;

            if (!string.IsNullOrEmpty(path))
            {
                workbook = ConstructWorkbook(path, password, createNew);
            }
            else
            {
                workbook = wb;
            }

            if (workbook == null)
            {
                throw new ArgumentException(string.Format(UiPath_Excel_Activities.WorkbookPathNotSet, UiPath_Excel_Activities.WorkbookPath));
            }

            workbook.SetSheet(sheetName, createNew);

            return workbook;
        }
    }
}
