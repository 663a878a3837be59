/*
 * Declares a lookup returning key-to-text translation pairs for a given language string.
 */
using System.Collections.Generic;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ITranslationService
    {
        IDictionary<string, string> GetClientTranslations(string language);
    }
}
