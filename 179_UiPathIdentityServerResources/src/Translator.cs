/*
 * Looks up server resource strings for a culture and fills placeholders with string.Format only
 * when arguments are given; the fallback method retries with the invariant culture if the first
 * result is null or empty.
 */
using System.Globalization;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.IdentityServer.Resources;

public static class Translator
{
    public static string GetTranslatedMessage(CultureInfo cultureInfo,
        string translationKey,
        params object[] parameters)
    {
        // With a null or empty argument array, the stored template is returned unformatted.
        if(parameters is { Length: >0 })
        {
            var messageTemplate = Resource.ResourceManager.GetString(translationKey, cultureInfo);
            
            if(!string.IsNullOrEmpty(messageTemplate))
            {
                return string.Format(messageTemplate, parameters);
            }

            // A missing or empty template yields null instead of being formatted.
            return null;
        }

        return Resource.ResourceManager.GetString(translationKey, cultureInfo);
    }

    public static string GetTranslatedMessageOrDefault(CultureInfo cultureInfo,
        string translationKey,
        params object[] parameters)
    {
        var translatedMessage = GetTranslatedMessage(cultureInfo, translationKey, parameters);
        
        if (!string.IsNullOrEmpty(translatedMessage))
        {
            return translatedMessage;
        }

        // This can still return null if the key is absent.
        return GetTranslatedMessage(CultureInfo.InvariantCulture, translationKey, parameters);
    }
}
