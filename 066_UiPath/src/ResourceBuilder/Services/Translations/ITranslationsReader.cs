using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Services.Translations;

/// <summary>
/// Returns every service's translations for the given language.
/// </summary>
public interface ITranslationsReader
{
    /// <summary>
    /// Gets translations for a specified language.
    /// </summary>
    Task<IList<ServiceTranslations>> GetTranslationsAsync(string lang,
        CancellationToken cancellationToken = default);
}
