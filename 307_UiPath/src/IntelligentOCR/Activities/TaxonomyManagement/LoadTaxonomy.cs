/*
 * Workflow activity that reads taxonomy.json from a DocumentProcessing folder under the process's
 * current working directory and outputs it as a DocumentTaxonomy. ExecuteAsync checks that the
 * file exists, awaits the buffered read and deserialization, then returns a callback that sets the
 * Taxonomy output when it is invoked with the end context.
 */
using System;
using System.Activities;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.Shared.Activities;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.TaxonomyManagement
{
    [LocalizedDisplayName(nameof(Resources.LoadTaxonomyDisplayName))]
    [LocalizedDescription(nameof(Resources.LoadTaxonomyDescription))]
    public class LoadTaxonomy : AsyncTaskCodeActivity
    {
        /// <summary>
        /// Same size as Stream.CopyTo's default buffer; it has to be given because the CopyToAsync
        /// overload that takes a cancellation token also requires a buffer size.
        /// </summary>
        private const int BufferSize = 81920;

        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.TaxonomyDisplayName))]
        [LocalizedDescription(nameof(Resources.TaxonomyDescription))]
        public OutArgument<DocumentTaxonomy> Taxonomy { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // The path is resolved against the current working directory, not the assembly
            // location, so it depends on where the process was started; the separators are fixed
            // backslashes.
            string taxonomyFilePath = Directory.GetCurrentDirectory() + "\\DocumentProcessing\\taxonomy.json";
            if (!File.Exists(taxonomyFilePath))
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, Resources.InvalidPathException, taxonomyFilePath));
            }

            var taxonomy = await LoadTaxonomyFromDisk(taxonomyFilePath, cancellationToken);

            // The lambda captures the already loaded taxonomy, so the end callback only assigns it
            // and does no I/O.
            return endContext => Taxonomy.Set(endContext, taxonomy);
        }

        private async Task<DocumentTaxonomy> LoadTaxonomyFromDisk(string taxonomyFilePath, CancellationToken cancellationToken)
        {
            using (var fileStream = File.OpenRead(taxonomyFilePath))
            using (var memoryStream = new MemoryStream())
            {
                // The whole file is copied into memory so the read can be awaited and cancelled;
                // deserialization then runs synchronously on the buffer.
                await fileStream.CopyToAsync(memoryStream, BufferSize, cancellationToken);
                // Rewind, because the copy leaves the position at the end and the deserializer
                // would otherwise start reading from there.
                memoryStream.Seek(0, SeekOrigin.Begin);
                return memoryStream.Deserialize<DocumentTaxonomy>();
            }
        }
    }
}
