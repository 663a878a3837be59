using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Services.Translations;

/// <summary>
/// Implementation of <see cref="ITranslationsReader"/> that uses the Solutions API to retrieve translations."
/// </summary>
public class SolutionsTranslationsReader : ITranslationsReader
{
    private ITranslationsReader _translationsReader;
    private IAutomationSolutionsClientProxy _clientProxy;
    private ILogger<SolutionsTranslationsReader> _logger;

    public SolutionsTranslationsReader(ITranslationsReader translationsReader, IAutomationSolutionsClientProxy clientProxy, ILogger<SolutionsTranslationsReader> logger)
    {
        _translationsReader = translationsReader;
        _clientProxy = clientProxy;
        _logger = logger;
    }

    /// <summary>
    /// Attempts to retrieve translations from the Solutions API, falling back to file-based reader if unavailable.
    /// </summary>
    /// <param name="lang">Language code (e.g., "en", "fr").</param>
    /// <param name="cancellationToken"></param>
    /// <returns>Collection of service translations, or null if not found.</returns>
    public async Task<IList<ServiceTranslations>?> GetTranslationsAsync(string lang, CancellationToken cancellationToken = default)
    {
        IList<ServiceTranslations>? translations = default;
        // Surrounding whitespace is removed, and null, empty or blank input all fall back to
        // English.
        lang = lang?.Trim() ?? string.Empty;
        if(string.IsNullOrEmpty(lang))
        {
            _logger.LogWarning("Language parameter is null or empty, defaulting to '{DefaultLanguage}'.", "en");
            lang = "en"; // Default to English if no language is provided
        }

        _logger.LogInformation("Loading translations for language '{lang}' from {readerName} reader.", lang, nameof(SolutionsTranslationsReader));
        try
        {
            // The remote service is tried first; the inner reader is the fallback.
            translations = await _clientProxy.TranslationsGetAsync(lang, cancellationToken);
        }
        catch (DisconnectedException)
        {
            return await _translationsReader.GetTranslationsAsync(lang, cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to load translations for '{lang}' from {readerName} reader.", lang, nameof(SolutionsTranslationsReader));
            try
            {
                translations = await _translationsReader.GetTranslationsAsync(lang, cancellationToken);
            }
            catch (Exception fileReaderEx)
            {
                _logger.LogError(fileReaderEx, "Failed to load translations for '{lang}' from {readerName} reader.", lang, nameof(FileTranslationsReader));
                _logger.LogInformation("Falling back to default language '{DefaultLanguage}' from {readerName} reader.", "en", nameof(FileTranslationsReader));
                translations = await _translationsReader.GetTranslationsAsync("en", cancellationToken); // Default to English if file reader fails
            }
        }
        // May be null if the service or fallback returned null.
        return translations;
    }
}
