/*
 * Keeps per-document data in an in-memory cache that is filled once from a set of URLs and then
 * served and updated locally. SetUrls downloads the tokenized document, text, extraction results,
 * exception report, taxonomy and original file through HttpContentLoader. It maps the contract
 * types into the project's own models and stores everything as one Cache entry keyed by document
 * id. Get methods read from that entry and return null when it is missing or expired, while Store
 * methods overwrite one property and throw if it is missing. SetUrls must therefore run for a
 * document before any Store call or HasOptimizedPdf, and stored data lives only in memory.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Runtime.Caching;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.DocumentUnderstanding.Contracts.Exception;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.ValidationStation.Contracts;
using TokenizedDocument = UiPath.TorvaVio.Data.DocumentModel.TokenizedDocument;

namespace UiPath.TorvaVio.ValidationStation.Storage.Http
{
    internal class OneTimeUrlContentProvider : IContentProvider, ITaxonomyProvider, IContentUrlHandler, IDisposable
    {
        private readonly HttpContentLoader _httpContentLoader;
        private readonly CacheItemPolicy _cacheItemPolicy;
        /// <summary>
        /// Named cache private to this provider, holding Cache objects keyed by DocumentId.
        /// </summary>
        private readonly MemoryCache _memoryCache = new MemoryCache("OneTimeUrlCache");

        public OneTimeUrlContentProvider(HttpContentLoader httpContentLoader)
        {
            Check.NotNull(httpContentLoader, nameof(httpContentLoader));
            _httpContentLoader = httpContentLoader;
            // With sliding expiration, an entry is dropped after one hour without access. After
            // that, Get methods return null and Store methods throw until SetUrls runs again.
            _cacheItemPolicy = new CacheItemPolicy { SlidingExpiration = TimeSpan.FromHours(1) };
        }

        public async Task SetUrls(Uri originalUrl, Uri textUrl, Uri resultsUrl, Uri domUrl, Uri taxonomyUrl, Uri exceptionReportUrl, OperationContext context)
        {
            // Any earlier entry for the document is removed first. A failed reload therefore
            // leaves no entry rather than old data, and Add, which does not overwrite an existing
            // key, can store the new one.
            _memoryCache.Remove(context.DocumentId);
            // Downloads run one after another in this order, and an exception from any of them
            // ends the call before an entry is added. OptimizedPdf starts null, so GetOriginal
            // serves the original file until StoreOptimizedPdf is called.
            var cache = new Cache
            {
                Document = await GetDom(domUrl, context).ConfigureAwait(false),
                Text = await GetText(textUrl, context).ConfigureAwait(false),
                ExtractedData = await GetExtractedData(resultsUrl, context).ConfigureAwait(false),
                ExceptionReport = await GetExceptionReport(exceptionReportUrl, context).ConfigureAwait(false),
                Taxonomy = await GetTaxonomy(taxonomyUrl, context).ConfigureAwait(false),
                Original = await GetOriginal(originalUrl, context).ConfigureAwait(false),
                OptimizedPdf = null
            };
            _memoryCache.Add(context.DocumentId, cache, _cacheItemPolicy);
        }

        public Task<Content> GetOriginal(OperationContext context)
        {
            // The lambda runs only when LoadItem found an entry, so an unknown document gets null
            // rather than the exception HasOptimizedPdf throws for a missing entry; once stored,
            // the optimized PDF is served in place of the original.
            return LoadItem(c => HasOptimizedPdf(context) ? c.OptimizedPdf : c.Original, context.DocumentId);
        }

        public Task<string> GetText(OperationContext context)
        {
            return LoadItem(c => c.Text, context.DocumentId);
        }

        public Task<TokenizedDocument> GetDom(OperationContext context)
        {
            return LoadItem(c => c.Document, context.DocumentId);
        }

        public Task<ExtractedData> GetResults(OperationContext context)
        {
            return LoadItem(c => c.ExtractedData, context.DocumentId);
        }

        public Task<ExceptionReport> GetExceptionReport(OperationContext context)
        {
            return LoadItem(c => c.ExceptionReport, context.DocumentId);
        }

        public Task<DocumentTaxonomy> GetDocumentTaxonomy(OperationContext context)
        {
            return LoadItem(c => c.Taxonomy, context.DocumentId);
        }

        /// <summary>
        /// Only the cached entry changes and nothing is sent over HTTP. Because MemoryCache holds
        /// the Cache object by reference, later Get calls see the new value without re-adding the
        /// entry.
        /// </summary>
        public Task StoreResults(ExtractedData data, OperationContext context)
        {
            var content = _memoryCache.Get(context.DocumentId) as Cache;
            if (content == null)
            {
                throw new InvalidOperationException($"Data for {context.DocumentId} not loaded");
            }

            content.ExtractedData = data;
            return Task.FromResult(0);
        }

        /// <summary>
        /// Same in-place update as StoreResults, for the exception report.
        /// </summary>
        public Task StoreExceptionReport(ExceptionReport exceptionReport, OperationContext context)
        {
            var content = _memoryCache.Get(context.DocumentId) as Cache;
            if (content == null)
            {
                throw new InvalidOperationException($"Data for {context.DocumentId} not loaded");
            }

            content.ExceptionReport = exceptionReport;
            return Task.CompletedTask;
        }

        public Task<ClassifierResult> GetClassifierResults(OperationContext context)
        {
            return LoadItem(c => c.ClassifierResults, context.DocumentId);
        }

        public Task<string> GetCustomSerializedData(OperationContext context)
        {
            return LoadItem(c => c.CustomSerializedData, context.DocumentId);
        }

        /// <summary>
        /// Classifier results and custom data have no URL in SetUrls, so they stay null until
        /// stored here.
        /// </summary>
        public Task StoreClassifierResults(ClassifierResult data, OperationContext context)
        {
            var content = _memoryCache.Get(context.DocumentId) as Cache;
            if (content == null)
            {
                throw new InvalidOperationException($"Data for {context.DocumentId} not loaded");
            }

            content.ClassifierResults = data;
            return Task.CompletedTask;
        }

        public Task StoreCustomSerializedData(string data, OperationContext context)
        {
            var content = _memoryCache.Get(context.DocumentId) as Cache;
            if (content == null)
            {
                throw new InvalidOperationException($"Data for {context.DocumentId} not loaded");
            }

            content.CustomSerializedData = data;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes GetOriginal return this content instead of the original file from then on.
        /// </summary>
        public Task StoreOptimizedPdf(Content content, OperationContext context)
        {
            var cacheContent = _memoryCache.Get(context.DocumentId) as Cache;
            if (cacheContent == null)
            {
                throw new InvalidOperationException($"Data for {context.DocumentId} not loaded");
            }

            cacheContent.OptimizedPdf = content;
            return Task.FromResult((object)null);
        }

        /// <summary>
        /// Unlike the Get methods, this throws when the document has no entry.
        /// </summary>
        public bool HasOptimizedPdf(OperationContext context)
        {
            var cacheContent = _memoryCache.Get(context.DocumentId) as Cache;
            if (cacheContent == null)
            {
                throw new InvalidOperationException($"Data for {context.DocumentId} not loaded");
            }

            return cacheContent.OptimizedPdf != null;
        }

        /// <summary>
        /// Shared read path: a missing or expired entry gives a completed task with null, and the
        /// getter is invoked only on an existing entry.
        /// </summary>
        private Task<T> LoadItem<T>(Func<Cache, T> itemGetter, string documentId)
            where T : class
        {
            var cacheContent = _memoryCache.Get(documentId) as Cache;
            if (cacheContent == null)
            {
                return Task.FromResult<T>(null);
            }

            var actualData = itemGetter(cacheContent);
            return Task.FromResult(actualData);
        }

        /// <summary>
        /// The downloaded stream is deserialized into the contract document type and mapped to the
        /// internal TokenizedDocument.
        /// </summary>
        private async Task<TokenizedDocument> GetDom(Uri url, OperationContext context)
        {
            var content = await _httpContentLoader.Load(context.DocumentId, url, context.CancellationToken).ConfigureAwait(false);
            using (var s = content.GetStream())
            {
                var docContract = s.Deserialize<UiPath.DocumentProcessing.Contracts.Dom.Document>();
                return DocumentMapper.Map(docContract);
            }
        }

        /// <summary>
        /// The stream is deserialized as an ExtractionResult contract and mapped to ExtractedData.
        /// </summary>
        private async Task<ExtractedData> GetExtractedData(Uri url, OperationContext context)
        {
            var content = await _httpContentLoader.Load(context.DocumentId, url, context.CancellationToken).ConfigureAwait(false);
            using (var s = content.GetStream())
            {
                var resultsContract = s.Deserialize<ExtractionResult>();
                return ResultsMapper.Map(resultsContract);
            }
        }

        /// <summary>
        /// The exception report is deserialized directly, with no mapping step.
        /// </summary>
        private async Task<ExceptionReport> GetExceptionReport(Uri url, OperationContext context)
        {
            var content = await _httpContentLoader.Load(context.DocumentId, url, context.CancellationToken).ConfigureAwait(false);
            using (var stream = content.GetStream())
            {
                var errorData = stream.Deserialize<ExceptionReport>();
                return errorData;
            }
        }

        /// <summary>
        /// Returned as Content without reading the stream, unlike the other loaders.
        /// </summary>
        private Task<Content> GetOriginal(Uri url, OperationContext context)
        {
            return _httpContentLoader.Load(context.DocumentId, url, context.CancellationToken);
        }

        /// <summary>
        /// StreamReader uses its default encoding handling, UTF-8 unless a byte order mark says
        /// otherwise.
        /// </summary>
        private async Task<string> GetText(Uri url, OperationContext context)
        {
            var content = await _httpContentLoader.Load(context.DocumentId, url, context.CancellationToken).ConfigureAwait(false);
            using (var stream = content.GetStream())
            using (var reader = new StreamReader(stream))
            {
                return await reader.ReadToEndAsync().ConfigureAwait(false);
            }
        }

        private async Task<DocumentTaxonomy> GetTaxonomy(Uri taxonomyUrl, OperationContext context)
        {
            // The fixed id "taxonomy" replaces the document id; in HttpContentLoader it only goes
            // into the OperationContext used to create the Content.
            var content = await _httpContentLoader.Load("taxonomy", taxonomyUrl, context.CancellationToken).ConfigureAwait(false);
            using (var s = content.GetStream())
            {
                var taxonomyContract = s.Deserialize<DocumentProcessing.Contracts.Taxonomy.DocumentTaxonomy>();
                return TaxonomyContractMapper.Map(taxonomyContract);
            }
        }

        /// <summary>
        /// https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the cache is disposed; the HttpContentLoader passed to the constructor is
                // left undisposed here.
                _memoryCache?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
