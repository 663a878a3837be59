/*
 * Overwrites a CSV file with a DataTable as a workflow activity. At design time, CacheMetadata
 * flags a FilePath with invalid characters. At run time, BeginExecute validates the path and
 * encoding synchronously in CheckParams, then starts CSVHelper.WriteCSVAsync and bridges it
 * through a TaskCompletionSource. EndExecute rethrows failures or marks cancellation.
 * WriteCsvFileInternal offers the same write as a blocking call.
 */
using System;
using System.Activities;
using System.Data;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities;
using UiPath.Shared.Activities;
using UiPath.Platform.ResourceHandling;

namespace UiPath.CSV.Activities
{
    /// <summary>
    /// Write a datatable to a CSV file. It overwrites destination file.
    /// </summary>
    [Browsable(false)]
    [ToolboxItemFilter("Business")]
    [ToolboxItemFilter("Development")]
    public class WriteCsvFile : AsyncCodeActivity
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
        /// The data table to write in the file.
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
        /// The encoding to use when writing the content. Default is UTF8.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.EncodingDisplayName))]
        [DefaultValue(null)]
        public InArgument<string> Encoding { get; set; }

        /// <summary>
        /// Whether a header row of column names is written before the data rows.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.AddHeadersDisplayName))]
        public bool AddHeaders { get; set; }

        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.Activity_WriteCsvFile_Property_ShouldQuote_DisplayName))]
        public bool ShouldQuote { get; set; }

        /// <summary>
        /// Defaults are a comma delimiter, a header row and quoted values.
        /// </summary>
        public WriteCsvFile()
        {
            //defaults
            Delimitator = DelimitatorOptions.Comma;
            AddHeaders = true;
            ShouldQuote = true;
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Adds a validation error while the workflow is being designed if the path contains
            // invalid characters, before it ever runs.
            FilePath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, UiPath_Excel_Activities.InvalidCharactersInPath_Exception);
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var dataTable = DataTable.Get(context);
            var filePath = FilePath.Get(context);
            var encodingStr = Encoding.Get(context);

            // Runs before any task is created, so an invalid path or encoding throws straight out
            // of BeginExecute rather than faulting a task.
            CheckParams(filePath, out string fullPath, encodingStr, out Encoding encoding);

            var t = CSVHelper.WriteCSVAsync(fullPath, dataTable, Delimitator, AddHeaders, encoding, ShouldQuote);

            // The runtime's state object goes into the completion source, whose task is the
            // IAsyncResult returned below.
            var tacs = new TaskCompletionSource<object>(state);

            t.ContinueWith((task) =>
            {
                if (task.IsFaulted)
                {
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
                // The callback is invoked only once the completion source is settled, so
                // EndExecute reads a finished task.
                callback?.Invoke(tacs.Task);
            });
            return tacs.Task;
        }

        /// <summary>
        /// Rethrows the first inner exception. A canceled task or a cancel request marks the
        /// activity canceled.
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
        /// Unlike AppendWriteCsvFile.CheckParams, there is no null branch: every path, including
        /// null, goes to GetValidAbsolutePath with its localized error messages.
        /// </summary>
        internal static void CheckParams(string filePath, out string fullPath, string encodingStr, out System.Text.Encoding encoding)
        {
            fullPath = filePath.GetValidAbsolutePath(
                UiPath_Excel_Activities.FileNameCannotBeNull_Exception,
                UiPath_Excel_Activities.FolderDoesNotExistException,
                UiPath_Excel_Activities.InvalidCharactersInPath_Exception,
                UiPath_Excel_Activities.FileDoesNotExist_Exception, allowNonExistentPath: false);

            encoding = CSVHelper.GetEncodingFromString(encodingStr);
        }

        /// <summary>
        /// Writes synchronously with an Encoding the caller has already built, so no encoding-name
        /// parsing happens here.
        /// </summary>
        internal static void WriteCsvFileInternal(string filePath, DataTable data, DelimitatorOptions delimiter, bool addHeaders, Encoding encoding, bool shouldQuote)
        {
            CSVHelper.WriteCSV(filePath, data, delimiter, addHeaders, encoding, shouldQuote);
        }
    }
}
