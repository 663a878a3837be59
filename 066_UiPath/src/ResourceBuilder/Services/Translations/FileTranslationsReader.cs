using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

using UiPath.ResourceBuilder.Models;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services.Translations;

/// <summary>
/// File-based implementation of <see cref="ITranslationsReader"/> that loads resource translations from serialized JSON files.
/// </summary>
public class FileTranslationsReader : ITranslationsReader
{
    private IEmbeddedFileReader _fileReader;
    private readonly ISerializerProxy _serializerProxy;
    private ILogger<FileTranslationsReader> _logger;

    public FileTranslationsReader(IEmbeddedFileReader fileReader, ISerializerProxy serializerProxy, ILogger<FileTranslationsReader> logger)
    {
        _fileReader = fileReader;
        _serializerProxy = serializerProxy;
        _logger = logger;
    }

    /// <summary>
    /// Loads translations from serialized files for the specified language.
    /// </summary>
    /// <param name="lang">Language code (e.g., "en", "fr").</param>
    /// <param name="cancellationToken"></param>
    /// <returns>Collection of service translations, or null if no files found.</returns>
    public async Task<IList<ServiceTranslations>?> GetTranslationsAsync(string lang, CancellationToken cancellationToken = default)
    {
        // Returns null only when neither the requested, base nor English file can be read; a file
        // that parses to nothing gives an empty list.
        _logger.LogInformation("Loading translations for language '{lang}' from {readerName} reader.", lang, nameof(FileTranslationsReader));
        var translations = new List<ServiceTranslations>();

        var translationFileName = BuildTranslationFileName(lang);
        // English is the last fallback, tried after the requested and base language files.
        var fallbackTranslationFileName = BuildTranslationFileName("en");

        try
        {
            var fileContent = await GetFileContentAsync(lang, translationFileName, fallbackTranslationFileName, cancellationToken);
            if (fileContent == null)
            {
                return null;
            }

            // Each key-value pair becomes one ServiceTranslations entry, using the key as the
            // first argument.
            var localTranslations = ParseJsonTranslations(fileContent);
            if (localTranslations != null)
            {
                translations.AddRange(localTranslations.Select(r => new ServiceTranslations(r.Key, r.Value)));
            }

            return translations;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to load translations for '{lang}' from {readerName} reader.", lang, nameof(FileTranslationsReader));
            throw;
        }
    }

    /// <summary>
    /// Builds the translation file name for the specified language.
    /// </summary>
    private static string BuildTranslationFileName(string lang) =>
        $"Files.Translations.Translations-1762509961-{lang}.json";

    /// <summary>
    /// Keeps the part before the first dash, e.g. "fr-FR" becomes "fr"; codes without a dash are
    /// returned unchanged.
    /// </summary>
    private static string NormalizeLanguageCode(string lang)
    {
        int dashIndex = lang.IndexOf('-');
        return dashIndex == -1 ? lang : lang[..dashIndex];
    }

    /// <summary>
    /// Attempts to read the translation file, falling back to base language and English if needed.
    /// </summary>
    private async Task<string?> GetFileContentAsync(string lang, string translationFileName, string fallbackTranslationFileName, CancellationToken cancellationToken)
    {
        // Order: exact language, then base language, then English. A code without a dash reads the
        // same file twice.
        string? fileContent = await TryReadFileAsync(translationFileName, cancellationToken);

        // If the language contains a dash, try reading just the base language (e.g., "fr-FR" -> "fr")
        if (fileContent == null)
        {
            lang = NormalizeLanguageCode(lang);
            fileContent = await TryReadFileAsync(BuildTranslationFileName(lang), cancellationToken);
        }

        return fileContent ?? await TryReadFileAsync(fallbackTranslationFileName, cancellationToken);
    }

    /// <summary>
    /// Safely reads a file and returns its content, handling file not found errors gracefully.
    /// </summary>
    private async Task<string?> TryReadFileAsync(string fileName, CancellationToken cancellationToken)
    {
        // Every read failure maps to null so the caller moves on to the next fallback; only
        // unexpected errors are logged.
        try
        {
            var data = _fileReader.Read<TranslationItem>(fileName);
            if (data == null)
            {
                return null;
            }

            using var serviceJsonStream = new StreamReader(data);
            return await serviceJsonStream.ReadToEndAsync(cancellationToken);
        }
        catch(FileNotFoundException)
        {
            return null;
        }
        catch(Exception ex)
        {
            _logger.LogError(ex, "Error reading file '{fileName}'", fileName);
            return null;
        }
    }

    /// <summary>
    /// Parses JSON content into a dictionary of translation key-value pairs.
    /// </summary>
    private Dictionary<string, string>? ParseJsonTranslations(string fileContent)
    {
        // The success flag is ignored; a null result is treated as no translations and gives an
        // empty dictionary.
        _serializerProxy.TryDeserialize<List<TranslationItem>>(fileContent, out var translationItems);

        if (translationItems == null)
        {
            return new Dictionary<string, string>();
        }

        var serviceLocalizations = new Dictionary<string, string>();
        foreach (var translationItem in translationItems)
        {
            // Indexer assignment means a duplicate key keeps the last value in the file instead of
            // throwing.
            serviceLocalizations[translationItem.ResourceKey] = translationItem.ResourceValue;
        }

        return serviceLocalizations;
    }
}
