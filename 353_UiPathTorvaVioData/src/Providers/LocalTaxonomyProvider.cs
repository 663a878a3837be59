/*
 * Reads a taxonomy file from disk once, maps it from the contract type to the internal
 * DocumentTaxonomy and caches it for later calls. Loading uses double-checked locking: a quick
 * null check skips the semaphore once cached, and a second check under the semaphore keeps tasks
 * that waited from loading again.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Providers
{
    // A simple taxonomy provider that gets its peripheral data from files on the disk.
    //
    internal class LocalTaxonomyProvider : ITaxonomyProvider
    {
        // Used to ensure sequential access to taxonomy
        //
        private static readonly SemaphoreSlim s_loadSemaphore = new SemaphoreSlim(1, 1);

        private readonly string _taxonomyFilePath;
        /// <summary>
        /// Null until the first successful load; if loading throws, it stays null and the next call
        /// tries again.
        /// </summary>
        private UiPath.TorvaVio.Data.Taxonomy.DocumentTaxonomy _taxonomyCache;

        public LocalTaxonomyProvider(string taxonomyFilePath)
        {
            Check.NotEmpty(taxonomyFilePath, nameof(taxonomyFilePath));

            _taxonomyFilePath = taxonomyFilePath;

            Trace.TraceInformation("Local taxonomy provider configured with " + taxonomyFilePath + " as storage path.");
        }

        public async Task<UiPath.TorvaVio.Data.Taxonomy.DocumentTaxonomy> GetDocumentTaxonomy(OperationContext context)
        {
            // Ensure access to file sequentially, since this method can be called from several tasks
            await EnsureDocumentTaxonomyIsLoaded(context.CancellationToken).ConfigureAwait(false);
            
            return _taxonomyCache;
        }

        private async Task EnsureDocumentTaxonomyIsLoaded(CancellationToken token)
        {
            if (_taxonomyCache == null)
            {
                // The semaphore is static, so loads by all instances, even for different files,
                // run one at a time; cancelling the token ends the wait with an exception.
                await s_loadSemaphore.WaitAsync(token).ConfigureAwait(false);
                try
                {
                    if (_taxonomyCache == null)
                    {
                        var loadedTaxonomy = await LoadDocumentTaxonomy(token).ConfigureAwait(false);

                        _taxonomyCache = loadedTaxonomy;
                    }
                }
                finally
                {
                    // Released in finally so a failed or cancelled load does not block later
                    // callers.
                    s_loadSemaphore.Release();
                }
            }
        }

        private async Task<UiPath.TorvaVio.Data.Taxonomy.DocumentTaxonomy> LoadDocumentTaxonomy(CancellationToken token)
        {
            using (var taxonomyStream = File.OpenRead(_taxonomyFilePath))
            using (var memoryStream = new MemoryStream())
            {
                // The file is copied to memory first so the read can be cancelled; the CopyToAsync
                // overload taking a token also takes a buffer size.
                await taxonomyStream.CopyToAsync(memoryStream, 81920, token).ConfigureAwait(false);
                memoryStream.Seek(0, SeekOrigin.Begin);

                var contractTaxonomy = SerializationUtils.Deserialize<UiPath.DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy>(memoryStream);
                return TaxonomyContractMapper.Map(contractTaxonomy);
            }
        }
    }
}
