/*
 * Writes or appends a DataTable to a CSV file from a workflow. The target comes from FilePath or,
 * when FilePath is null, from a PathResource, which must first be resolved to a local file.
 * BeginExecute chains three steps: resolve the resource, validate the path and encoding in
 * CheckParams, then run CSVHelper's write or append. A TaskCompletionSource then reports the
 * result to the runtime. EndExecute rethrows failures and applies cancellation.
 */
using System;
using System.Activities;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel;
using UiPath.Excel.Activities.Properties;
using UiPath.Excel.Activities;
using UiPath.Shared.Activities;
using UiPath.Platform.ResourceHandling;

namespace UiPath.CSV.Activities
{
    /// <summary>
    /// FilePath and PathResource are in separate overload groups, so a workflow supplies one or the
    /// other.
    /// </summary>
    public class AppendWriteCsvFile : AsyncCodeActivity
    {
        /// <summary>
        /// Gets the activity's file path.
        /// </summary>
        /// 
        [LocalizedCategory(nameof(UiPath_Excel_Activities.File))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.FilePathDisplayName))]
        [OverloadGroup("File")]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        /// <summary>
        /// Gets the activity's file path.
        /// </summary>
        /// 
        [RequiredArgument]
        [OverloadGroup("PathResource")]
        [LocalizedCategory(nameof(UiPath_Excel_Activities.File))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.File))]
        public InArgument<IResource> PathResource { get; set; }

        /// <summary>
        /// The data table to append to the file.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.DataTableDisplayName))]
        [RequiredArgument]
        public InArgument<DataTable> DataTable { get; set; }

        /// <summary>
        /// Describes if the file needs to be overwritten or appended with new data.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.CsvActionDisplayName))]
        public CsvWriteAction CsvAction { get; set; }

        /// <summary>
        /// The column delimiter character.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.DelimiterDisplayName))]
        public DelimitatorOptions Delimitator { get; set; }

        /// <summary>
        /// Both casts convert by underlying numeric value. A DelimitatorOptions member therefore
        /// maps to the DelimiterOptions member with the same number, whatever the names.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.DelimiterDisplayName))]
        [Browsable(false)]
        public DelimiterOptions DelimitatorForViewModel
        {
            get => (DelimiterOptions)Delimitator;
            set => Delimitator = (DelimitatorOptions)value;
        }

        /// <summary>
        /// The encoding to use when writing the content. Default is UTF8.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.EncodingDisplayName))]
        [DefaultValue(null)]
        public InArgument<string> Encoding { get; set; }

        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.AddHeadersDisplayName))]
        public bool AddHeaders { get; set; }

        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.Activity_WriteCsvFile_Property_ShouldQuote_DisplayName))]
        public bool ShouldQuote { get; set; }

        /// <summary>
        /// Out of the box, the activity overwrites the file, separates with commas, writes a header
        /// row and quotes values.
        /// </summary>
        public AppendWriteCsvFile()
        {
            //defaults
            CsvAction = CsvWriteAction.Write;
            Delimitator = DelimitatorOptions.Comma;
            AddHeaders = true;
            ShouldQuote = true;
        }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var dataTable = DataTable.Get(context);
            var filePath = FilePath.Get(context);
            var encodingStr = Encoding.Get(context);
            var resource = PathResource.Get(context);

            // With a FilePath set, nothing needs resolving, so the chain starts from a task that
            // is already complete.
            var task = Task.CompletedTask;
            ILocalResource localResource = null;
            if (filePath is null)
            {
                // If the resource is null, or yields no local resource, the task stays complete
                // and the path below ends up null.
                localResource = resource?.ToLocalResource();
                if (localResource is not null)
                    task = localResource.ResolveAsync() ?? Task.CompletedTask;
            }

            // Path checks run in this continuation, after resolution, because LocalPath may only
            // be usable once ResolveAsync has finished.
            var t = task.ContinueWith(t =>
            {
                // Rethrowing faults this continuation, so a resolve failure travels through Unwrap
                // to the completion source below instead of a write being attempted.
                if (t.IsFaulted)
                    throw t.Exception;

                // FilePath wins over the resource. If both are null, the path is null, and
                // CheckParams passes it on as null.
                string path = filePath ?? localResource?.LocalPath;
                CheckParams(path, out string fullPath, encodingStr, out Encoding encoding);

                // Any CsvAction other than Write appends. The append call takes no header or
                // quoting flags, so AddHeaders and ShouldQuote affect only the Write branch.
                return CsvAction == CsvWriteAction.Write
                        ? CSVHelper.WriteCSVAsync(fullPath, dataTable, Delimitator, AddHeaders, encoding, ShouldQuote)
                        : CSVHelper.AppendCSVAsync(fullPath, dataTable, Delimitator, encoding);
            }).Unwrap();

            // Carries the runtime's state object so the returned task acts as the IAsyncResult the
            // runtime expects.
            var tacs = new TaskCompletionSource<object>(state);
            t.ContinueWith(task =>
            {
                if(task.IsFaulted)
                    tacs.TrySetException(task.Exception.InnerExceptions);
                else if(task.IsCanceled)
                    tacs.TrySetCanceled();
                else
                    tacs.TrySetResult(null);
                // The callback runs after the completion source is settled, so EndExecute sees a
                // finished task.
                callback?.Invoke(tacs.Task);
            });
            return tacs.Task;
        }

        /// <summary>
        /// Rethrows only the first inner exception. A canceled task or a cancel request marks the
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
        /// A null path gives a null fullPath with no validation. Any other path goes through
        /// GetValidAbsolutePath, with localized messages for each failure kind and nonexistent
        /// paths disallowed. The encoding name is parsed by CSVHelper.GetEncodingFromString.
        /// </summary>
        internal static void CheckParams(string filePath, out string fullPath, string encodingStr, out Encoding encoding)
        {
            fullPath = filePath is null
                ? null
                : filePath.GetValidAbsolutePath(
                    UiPath_Excel_Activities.FileNameCannotBeNull_Exception,
                    UiPath_Excel_Activities.FolderDoesNotExistException,
                    UiPath_Excel_Activities.InvalidCharactersInPath_Exception,
                    UiPath_Excel_Activities.FileDoesNotExist_Exception, allowNonExistentPath: false);

            encoding = CSVHelper.GetEncodingFromString(encodingStr);
        }
    }
}
