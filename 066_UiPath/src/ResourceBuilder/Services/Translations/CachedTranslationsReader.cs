/*
 * Caches translations per language in front of another ITranslationsReader. GetTranslationsAsync
 * returns a cached list on a hit. On a miss, LoadAsync asks the inner reader and stores any
 * non-null result, so an empty list is cached too, while a null result is retried on the next
 * call. Errors from the cache or the inner reader are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Services.Translations;

/// <summary>
/// Implementation of <see cref="ITranslationsReader"/> that uses caching to improve performance by storing translations locally.
/// </summary>
public class CachedTranslationsReader : ITranslationsReader
{
    private ITranslationsReader _translationsReader;
    private ICacheProvider _cacheProvider;

    private ILogger<CachedTranslationsReader> _logger;
    public CachedTranslationsReader(ITranslationsReader translationsReader, ICacheProvider cacheProvider, ILogger<CachedTranslationsReader> logger)
    {
        _translationsReader = translationsReader;
        _cacheProvider = cacheProvider;
        _logger = logger;
    }

    /// <inheritdoc cref="ITranslationsReader"/>
    public async Task<IList<ServiceTranslations>?> GetTranslationsAsync(string lang, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Loading translations for language '{lang}' from {readerName} reader.", lang,nameof(CachedTranslationsReader));
        // Joins the strategy and language with a colon, so each language gets its own entry. lang
        // is used exactly as given, so "fr" and "FR" produce different keys, and a null lang joins
        // as empty, leaving a key that ends in the colon.
        string cacheKey = string.Join(':', CacheConstants.TranslationsStrategy, lang);

        try
        {
            var cachedResult = await _cacheProvider.GetAsync(cacheKey, cancellationToken);
            // Matching is by runtime type: only a List<ServiceTranslations> counts as a hit, and
            // any other cached object yields null without reloading.
            return cachedResult switch
            {
                null => await LoadAsync(cacheKey, lang, cancellationToken),
                List<ServiceTranslations> translations => translations,
                _ => null
            };
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to load translations for '{lang}' from {readerName} reader.", lang,nameof(CachedTranslationsReader));
            throw;
        }
    }

    /// <summary>
    /// Returns the inner reader's result unchanged, so a null here passes straight back to the
    /// caller without anything being written to the cache.
    /// </summary>
    private async Task<IList<ServiceTranslations>?> LoadAsync(string cacheKey, string lang, CancellationToken cancellationToken = default)
    {
        var loadTranslations = await _translationsReader.GetTranslationsAsync(lang, cancellationToken);
        if (loadTranslations != null)
        {
            await _cacheProvider.SetAsync(cacheKey, loadTranslations, cancellationToken);
            return loadTranslations;
        }
        return null;
    }
}
