/*
 * Starts a CSV append as a workflow activity. BeginExecute reads the file path, table and encoding
 * name, turns the encoding name into an Encoding, and starts CSVHelper.AppendCSVAsync. It bridges
 * that task to the activity's begin/end model through a TaskCompletionSource. EndExecute then
 * rethrows a failure or marks the activity canceled. AppendCsvFileInternal runs the same append
 * synchronously from plain arguments.
 */
using System;
using System.Activities;
using System.Data;
using System.Threading.Tasks;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities;

namespace UiPath.CSV.Activities
{
    /// <summary>
    /// Append a datatable to a CSV file.
    /// </summary>
    [Browsable(false)]
    [ToolboxItemFilter("Business")]
    [ToolboxItemFilter("Development")]
    public class AppendCsvFile : AsyncCodeActivity
    {
        /// <summary>
        /// Gets the activity's file path.
        /// </summary>
        /// 
        [LocalizedCategory(nameof(UiPath_Excel_Activities.File))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.FilePathDisplayName))]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        /// <summary>
        /// The data table to append to the file.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.DataTableDisplayName))]
        [RequiredArgument]
        public InArgument<DataTable> DataTable { get; set; }

        /// <summary>
        /// The column delimiter character.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.DelimiterDisplayName))]
        public DelimitatorOptions Delimitator { get; set; }

        /// <summary>
        /// The encoding to use when appending the content. Default is UTF8.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.EncodingDisplayName))]
        [DefaultValue(null)]
        public InArgument<string> Encoding { get; set; }

        /// <summary>
        /// Comma is the delimiter unless the workflow sets another one.
        /// </summary>
        public AppendCsvFile()
        {
            //defaults
            Delimitator = DelimitatorOptions.Comma;
        }

        /// <summary>
        /// The result handed back to the runtime is the completion source's task, not the append
        /// task itself, so its AsyncState is the state the runtime passed in.
        /// </summary>
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var filePath = FilePath.Get(context);
            var dataTable = DataTable.Get(context);
            var encodingStr = Encoding.Get(context);

            // A null, empty or whitespace encoding name falls back to
            // System.Text.Encoding.Default; any other name is trimmed first, so " utf-8 " resolves
            // like "utf-8".
            var encoding = System.Text.Encoding.Default;
            if (!string.IsNullOrWhiteSpace(encodingStr))
            {
                encoding = System.Text.Encoding.GetEncoding(encodingStr.Trim());
            }

            // A bad encoding name throws above, inside BeginExecute, before any append task
            // exists.
            Task t = CSVHelper.AppendCSVAsync(filePath, dataTable, Delimitator, encoding);

            var tacs = new TaskCompletionSource<object>(state);
            // The completion source is settled before the callback runs, so EndExecute always
            // receives a finished task.
            t.ContinueWith((task) =>
            {
                if (task.IsFaulted)
                {
                    // The inner exceptions are copied so the completion source does not wrap them
                    // in a second AggregateException.
                    tacs.TrySetException(task.Exception.InnerExceptions);
                }
                else if (task.IsCanceled)
                {
                    tacs.TrySetCanceled();
                }
                else
                {
                    tacs.TrySetResult(null);
                }
                callback?.Invoke(tacs.Task);
            });
            return tacs.Task;
        }
        /// <summary>
        /// Only the first inner exception is rethrown. A canceled task or a cancel request on the
        /// context ends the activity as canceled instead of failing it.
        /// </summary>
        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var t = (Task)result;
            if (t.IsFaulted)
            {
                throw t.Exception.InnerException;
            }
            if (t.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
            }
        }

        /// <summary>
        /// Uses the same encoding rules as BeginExecute, but calls the blocking
        /// CSVHelper.AppendCSV, so it returns only after the write ends.
        /// </summary>
        internal static void AppendCsvFileInternal(string filePath, DataTable data, DelimitatorOptions delimiter, string encodingStr)
        {
            var encoding = System.Text.Encoding.Default;
            if (!string.IsNullOrWhiteSpace(encodingStr))
            {
                encoding = System.Text.Encoding.GetEncoding(encodingStr.Trim());
            }

            CSVHelper.AppendCSV(filePath, data, delimiter, encoding);
        }
    }
}
