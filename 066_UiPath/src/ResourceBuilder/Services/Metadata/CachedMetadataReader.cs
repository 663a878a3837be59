/*
 * Wraps another metadata reader with a cache under one fixed key. GetAsync returns a cached list
 * directly; on a miss, LoadAsync asks the inner reader and stores the result. Only a non-empty
 * result is cached, so a null or empty answer is asked for again on every later call. Any
 * exception is logged as a warning and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Models.Response;

namespace UiPath.ResourceBuilder.Services.Metadata;

/// <summary>
/// Implementation of <see cref="ISolutionsMetadataReader"/> that uses caching to improve performance by storing resource metadata locally.
/// </summary>
public class CachedMetadataReader : ISolutionsMetadataReader
{
    private ICacheProvider _cacheProvider;
    private ISolutionsMetadataReader _metadataReader;
    private ILogger<CachedMetadataReader> _logger;


    public CachedMetadataReader(ICacheProvider cacheProvider, ISolutionsMetadataReader metadataReader, ILogger<CachedMetadataReader> logger)
    {
        _cacheProvider = cacheProvider;
        _metadataReader = metadataReader;
        _logger = logger;
    }

    /// <inheritdoc cref="ISolutionsMetadataReader"/>
    public async Task<List<ResourceMetadata>?> GetAsync(CancellationToken cancellationToken)
    {
        try
        {
            var cacheKey = CacheConstants.ResourceMetadataStrategy;
            var cachedResult = await _cacheProvider.GetAsync(cacheKey, cancellationToken);
            // A null entry means a cache miss. The switch matches by runtime type, so a cached
            // object that is not a List<ResourceMetadata> falls to the discard arm and gives null
            // rather than a reload.
            return cachedResult switch
            {
                null => await LoadAsync(cacheKey, cancellationToken),
                List<ResourceMetadata> resourceMetadata => resourceMetadata,
                _ => null
            };
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load metadata from {readerName} reader.", nameof(CachedMetadataReader));
            throw;
        }
    }

    /// <summary>
    /// Returns an empty list, not null, when the inner reader yields null or no items. So GetAsync
    /// gives null only for a cached value of the wrong type.
    /// </summary>
    private async Task<List<ResourceMetadata>> LoadAsync(string cacheKey, CancellationToken cancellationToken = default)
    {
        var loadMetadata= await _metadataReader.GetAsync(cancellationToken);
        if(loadMetadata != null && loadMetadata.Count > 0)
        {
            await _cacheProvider.SetAsync(cacheKey, loadMetadata, cancellationToken);
            return loadMetadata;
        }
        return new List<ResourceMetadata>();
    }
}
