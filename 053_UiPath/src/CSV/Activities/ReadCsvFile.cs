/*
 * Reads a CSV file into a DataTable and returns it as the activity's output. The source is
 * FilePath or, when that is null, a PathResource resolved to a local file first. BeginExecute
 * builds the encoding, chains resource resolution into CSVHelper.ReadCSVAsync, and bridges the
 * resulting table through a TaskCompletionSource. EndExecute copies the table to the output only
 * when the read succeeded. ReadCsvFileInternal is a synchronous path that takes its arguments
 * directly.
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
    /// Reads a CSV file into a datatable.
    /// </summary>
    public class ReadCsvFile : AsyncCodeActivity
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
        /// The datatable that will store the parsed content of the file.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Output))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.DataTableDisplayName))]
        public OutArgument<DataTable> DataTable { get; set; }

        /// <summary>
        /// The column delimiter character.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.DelimiterDisplayName))]
        public DelimitatorOptions Delimitator { get; set; }


        /// <summary>
        /// Casts by underlying numeric value, so each delimiter maps to the member with the same
        /// number in the other enum.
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
        /// Whether the first row of the CSV content is a header.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.HasHeadersDisplayName))]
        [DefaultValue(true)]
        public bool IncludeColumnNames { get; set; }

        /// <summary>
        /// The encoding to use when decoding the file's content. Default is UTF8.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.EncodingDisplayName))]
        [DefaultValue(null)]
        public InArgument<string> Encoding { get; set; }

        /// <summary>
        /// If this is enabled, quotes won't be parsed.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Excel_Activities.Options))]
        [LocalizedDisplayName(nameof(UiPath_Excel_Activities.IgnoreQuotesDisplayName))]
        [LocalizedDescription(nameof(UiPath_Excel_Activities.IgnoreQuotesDescription))]
        [DefaultValue(null)]
        public InArgument<bool> IgnoreQuotes { get; set; }

        #region Constructors

        /// <summary>
        /// Defaults are a comma delimiter and a first row treated as column names.
        /// </summary>
        public ReadCsvFile()
        {
            //defaults
            Delimitator = DelimitatorOptions.Comma;
            IncludeColumnNames = true;

            // Registering the code-pages provider lets Encoding.GetEncoding resolve legacy
            // code-page names such as "windows-1252" on .NET Core. Without it, those names throw.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        #endregion

        #region Execution

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context,
            AsyncCallback callback, object state)
        {
            // Both arguments are read before any task starts, because the activity context may be
            // used only during BeginExecute.
            var encodingStr = Encoding.Get(context);
            var ignoringQuotes = IgnoreQuotes.Get(context);

            // Here an empty or whitespace encoding name means UTF-8. ReadCsvFileInternal falls
            // back to System.Text.Encoding.Default instead, so the two paths can decode the same
            // file differently.
            var encoding = System.Text.Encoding.UTF8;
            if (!string.IsNullOrWhiteSpace(encodingStr))
            {
                // A name GetEncoding cannot resolve throws here, synchronously, before any read is
                // started.
                encoding = System.Text.Encoding.GetEncoding(encodingStr.Trim());
            }

            var filePath = FilePath.Get(context);
            var resource = PathResource.Get(context);
            var task = Task.CompletedTask;
            ILocalResource localResource = null;
            // The resource is consulted only when FilePath is null. A null resource leaves a
            // completed task and a null path.
            if (filePath is null)
            {
                localResource = resource?.ToLocalResource();
                if (localResource is not null)
                    task = localResource.ResolveAsync() ?? Task.CompletedTask;
            }

            // The read waits for resolution because LocalPath is taken from the resolved resource.
            var t = task.ContinueWith(t =>
            {
                // Rethrowing stops the read and faults the chain, so a resolve error reaches
                // EndExecute.
                if (t.IsFaulted)
                    throw t.Exception;

                // FilePath takes precedence; the resource's LocalPath is used only without one.
                string path = filePath ?? localResource?.LocalPath;
                return CSVHelper.ReadCSVAsync(path, Delimitator, IncludeColumnNames, encoding, ignoringQuotes);
            }).Unwrap();

            // Typed as DataTable so the parsed table can travel through the IAsyncResult to
            // EndExecute.
            var tacs = new TaskCompletionSource<DataTable>(state);
            t.ContinueWith((task) =>
            {
                if (task.IsFaulted)
                {
                    tacs.TrySetException(task.Exception.InnerExceptions);
                }
                else if(task.IsCanceled)
                {
                    tacs.TrySetCanceled();
                }
                else
                {
                    // Reading Result is safe here because this branch runs only for a task that
                    // has completed successfully.
                    tacs.TrySetResult(task.Result);
                }
                // The callback is invoked after the completion source is settled, as EndExecute
                // requires.
                callback?.Invoke(tacs.Task);
            });
            return tacs.Task;
        }

        /// <summary>
        /// Rethrows the first inner exception of a failure.
        /// </summary>
        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = (Task<DataTable>)result;
            if (task.IsFaulted)
            {
                throw task.Exception.InnerException;
            }
            if (task.IsCanceled || context.IsCancellationRequested)
            {
                context.MarkCanceled();
                // Returning early leaves the output DataTable unassigned when the read was
                // canceled.
                return;
            }
            DataTable.Set(context, task.Result);
        }

        #endregion

        /// <summary>
        /// Resolves the encoding name the same way, except that empty means Encoding.Default, and
        /// reads with the blocking CSVHelper.ReadCSV.
        /// </summary>
        internal static DataTable ReadCsvFileInternal(string filePath, DelimitatorOptions delimiter, bool includeColumnNames, string encodingStr, bool ignoreQuotes)
        {
            var encoding = System.Text.Encoding.Default;
            if (!string.IsNullOrWhiteSpace(encodingStr))
            {
                encoding = System.Text.Encoding.GetEncoding(encodingStr.Trim());
            }

            return CSVHelper.ReadCSV(filePath, delimiter, includeColumnNames, encoding, ignoreQuotes);
        }
    }
}
