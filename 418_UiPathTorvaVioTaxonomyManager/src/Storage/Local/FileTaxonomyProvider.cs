/*
 * Stores a document taxonomy as an indented serialized file at one path and reads it back, mapping
 * between the contract model written to disk and DocumentTaxonomy. Both the sync and async loads
 * first create and save an empty taxonomy if the file is missing. The cached getters keep the
 * result in the process-wide MemoryCache under a path-specific key with a HostFileChangeMonitor,
 * so a change to the file evicts the entry and the next get reads the file again.
 */
using System.IO;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.FileSystem;

namespace UiPath.TorvaVio.TaxonomyManager.Storage.Local
{
    using Contracts = UiPath.DocumentProcessing.Contracts;

    internal class FileTaxonomyProvider : IFileTaxonomyProvider
    {
        /// <summary>
        /// MemoryCache.Default is shared by every instance, so each provider keys its
        /// "DocumentTaxonomy" entry by its file path.
        /// </summary>
        private static readonly ObjectCache s_cache = MemoryCache.Default;
        private const string DocumentTaxonomyKey = "DocumentTaxonomy";
        private readonly string _taxonomyFilePath;
        private readonly string _cacheKey;

        public FileTaxonomyProvider(string taxonomyFileFullPath)
        {
            Check.NotEmpty(taxonomyFileFullPath, nameof(taxonomyFileFullPath));
            _taxonomyFilePath = taxonomyFileFullPath;
            // The full path is used so that providers given different spellings of the same file
            // share one cache entry.
            _cacheKey = DocumentTaxonomyKey + ":" + Path.GetFullPath(taxonomyFileFullPath);
        }

        public void SaveTaxonomy(DocumentTaxonomy taxonomy)
        {
            var model = TaxonomyModelMapper.Map(taxonomy);
            SaveTaxonomy(model);
        }

        public void SaveTaxonomy(Contracts.Taxonomy.DocumentTaxonomy taxonomy)
        {
            FileSystemUtils.CreateDirectoryIfNotExists(_taxonomyFilePath);

            // FileMode.Create truncates an existing file, and FileShare.None blocks other opens
            // while the write runs.
            using (var fileStream = File.Open(_taxonomyFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                fileStream.SerializeIndented(taxonomy);
            }
        }

        public async Task<DocumentTaxonomy> LoadDocumentTaxonomyAsync(CancellationToken token)
        {
            if (CreateTaxonomyIfNotExists(out var taxonomy))
            {
                return taxonomy;
            }

            return await ReadDocumentTaxonomy(token).ConfigureAwait(false);
        }

        public async Task<DocumentTaxonomy> GetCachedTaxonomyAsync(CancellationToken token)
        {
            // A miss happens when there is no entry yet or the file monitor has evicted it.
            var taxonomy = s_cache.Get(_cacheKey) as DocumentTaxonomy;

            if (taxonomy == null)
            {
                taxonomy = await LoadDocumentTaxonomyAsync(token).ConfigureAwait(false);
                // MemoryCache.Add does not replace an entry another caller added in the meantime.
                // In that race each caller still returns the copy it loaded itself.
                s_cache.Add(_cacheKey, taxonomy, GetFileChangedCachePolicy());
            }

            return taxonomy;
        }

        public DocumentTaxonomy GetCachedTaxonomy()
        {
            var taxonomy = s_cache.Get(_cacheKey) as DocumentTaxonomy;

            if (taxonomy == null)
            {
                taxonomy = LoadDocumentTaxonomy();
                s_cache.Add(_cacheKey, taxonomy, GetFileChangedCachePolicy());
            }

            return taxonomy;
        }

        public bool CreateTaxonomyIfNotExists(out DocumentTaxonomy taxonomy)
        {
            taxonomy = null;

            // A missing file is written out at once, so later loads and the cache's file monitor
            // have a file to work with.
            if (!File.Exists(_taxonomyFilePath))
            {
                taxonomy = DocumentTaxonomyFactory.CreateEmptyTaxonomy();
                SaveTaxonomy(taxonomy);
                return true;
            }

            return false;
        }

        private DocumentTaxonomy LoadDocumentTaxonomy()
        {
            if (CreateTaxonomyIfNotExists(out var taxonomy))
            {
                return taxonomy;
            }

            using (var fileStream = File.OpenRead(_taxonomyFilePath))
            {
                // Synchronous counterpart of ReadDocumentTaxonomy, used by GetCachedTaxonomy.
                return TaxonomyContractMapper.Map(SerializationUtils.Deserialize<Contracts.Taxonomy.DocumentTaxonomy>(fileStream));
            }
        }

        private CacheItemPolicy GetFileChangedCachePolicy()
        {
            var cachePolicy = new CacheItemPolicy();
            // Watches only the taxonomy file, so any write to it, including SaveTaxonomy, ends the
            // cache entry.
            cachePolicy.ChangeMonitors.Add(new HostFileChangeMonitor(new[] { _taxonomyFilePath }));
            return cachePolicy;
        }

        private async Task<DocumentTaxonomy> ReadDocumentTaxonomy(CancellationToken token)
        {
            using (var fileStream = File.OpenRead(_taxonomyFilePath))
            using (var memoryStream = new MemoryStream())
            {
                // The whole file is copied asynchronously in 81920-byte chunks, honouring the
                // token, and then deserialized in memory. Seek rewinds the stream, since otherwise
                // the deserializer would start reading at the end.
                await fileStream.CopyToAsync(memoryStream, 81920, token).ConfigureAwait(false);
                memoryStream.Seek(0, SeekOrigin.Begin);

                return TaxonomyContractMapper.Map(SerializationUtils.Deserialize<Contracts.Taxonomy.DocumentTaxonomy>(memoryStream));
            }
        }
    }
}
