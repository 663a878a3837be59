/*
 * Holds one process-wide Lucene IndexWriter over a file-system directory and hands out readers,
 * searchers and the writer wrapper built on it. The first instance constructed opens the writer at
 * the configured index path, or in a LuceneIndex folder under the storage location, and later
 * instances reuse the static writer. If opening fails, the error is logged, the writer stays null
 * and ServiceAvailable reports false. Readers come from the writer itself, so they include its
 * changes before those are committed.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Lucene.Net.Analysis;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Search.Customization;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class IndexAccessorWrapperFactory : IIndexAccessorFactory
{
    /// <summary>
    /// Static, so every factory instance writes through the same IndexWriter; Lucene allows only
    /// one writer to hold a directory's lock.
    /// </summary>
    private static IndexWriter _writer = null;
    private static LuceneIndexWriterWrapper _wrappedWriter = null;
    private readonly ILogger<IndexAccessorWrapperFactory> _logger;
    private readonly StorageConfiguration _storageConfiguration;
    private readonly LuceneNetConfiguration _luceneNetConfiguration;

    public IndexAccessorWrapperFactory(IOptions<LuceneNetConfiguration> searchConfiguration, ILogger<IndexAccessorWrapperFactory> logger, IOptions<StorageConfiguration> storageConfiguration)
    {
        _luceneNetConfiguration = searchConfiguration?.Value ?? throw new ArgumentNullException(nameof(searchConfiguration));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _storageConfiguration = storageConfiguration?.Value ?? throw new ArgumentNullException(nameof(storageConfiguration));

        // Initialize runs only while no writer exists; after a failed open _writer stays null, so
        // the next construction tries again.
        if (_writer == null) Initialize();
    }

    public bool ServiceAvailable()
    {
        return _writer != null;
    }

    public IIndexAccessorFactory.IIndexReaderWrapper CreateReader(bool applyAllDeletes)
    {
        // With no writer this dereferences null and throws; ServiceAvailable tells the two states
        // apart.
        var reader = _writer.GetReader(applyAllDeletes);
        return new LuceneIndexReaderWrapper(reader);
    }

    public IIndexAccessorFactory.IIndexSearcherWrapper CreateSearcher(bool applyAllDeletes)
    {
        var reader = _writer.GetReader(applyAllDeletes);
        var searcher = new IndexSearcher(reader);
        return new LuceneIndexSearcherWrapper(searcher);
    }

    public IIndexAccessorFactory.IIndexWriterWrapper CreateWriter()
    {
        // Returns the single shared wrapper rather than a new writer, and returns null if
        // initialization failed.
        return _wrappedWriter;
    }

    public void DropIndex(Guid userId)
    {
        // userId appears only in this log message.
        _logger.LogInformation($"User re-creating index. {userId}");

        // Removes all Documents from the index and increases the Generation.
        // Will not reclaim disk space until you call {@link IndexWriter#forceMergeDeletes()} or {@link IndexWriter#forceMerge(int)}.
        _writer.DeleteAll();
        // Flush all changes and make them visible to other users.
        _writer.Commit();
    }

    [MethodImpl(MethodImplOptions.Synchronized)]
    private void Initialize()
    {
        if (_writer != null) return;
        try
        {
            var version = LuceneVersion.LUCENE_48;
            var directoryPath = this.GetDirectoryPath();
            var directory = FSDirectory.Open(directoryPath);
            // This analyzer applies to every document the writer later adds or updates.
            var analyzer = new CaseInsensitiveKeyWordAnalyzer();
            var indexConfig = new IndexWriterConfig(version, analyzer);
            _writer = new IndexWriter(directory, indexConfig);
            _wrappedWriter = new LuceneIndexWriterWrapper(_writer);
        }
        catch (Exception e)
        {
            // Could not start service with lucene service
            _logger.LogError($"Could not start SearchService. Reason: {e.Message}. StackTrace: {e.StackTrace}");
        }
    }

    private string GetDirectoryPath()
    {
        // A non-empty IndexPath takes priority; otherwise a Location of "/data" gives
        // "/data/LuceneIndex" on Unix through Path.Combine.
        if (!string.IsNullOrEmpty(_luceneNetConfiguration.IndexPath))
        {
            return _luceneNetConfiguration.IndexPath;
        }

        var combinedPath = Path.Combine(_storageConfiguration.Location, "LuceneIndex");
        return combinedPath;
    }
}
