/*
 * Looks up resource strings by key for a culture and, when arguments are given, fills them in with
 * string.Format. A missing or empty lookup yields an empty string rather than null. Translate
 * retries with the invariant culture when the current UI culture gives nothing.
 */
using System.Globalization;
using System.Resources;

namespace UiPath.ResourceBuilder.Localization;

public static class Translator
{
    public static string TranslateToCulture(CultureInfo cultureInfo, string translationKey, params object[] parameters)
    {
        return TranslateToCulture(Resource.ResourceManager, cultureInfo, translationKey, parameters);
    }

    public static string TranslateToCulture(ResourceManager resourceManager, CultureInfo cultureInfo, string translationKey, params object[] parameters)
    {
        // Without arguments the resource text is returned as is, so braces in it are never parsed
        // as format placeholders.
        if (parameters == null || parameters.Length == 0)
        {
            return resourceManager.GetString(translationKey, cultureInfo) ?? string.Empty;
        }

        string? localized = resourceManager.GetString(translationKey, cultureInfo);
        if (string.IsNullOrEmpty(localized))
        {
            return string.Empty;
        }

        return string.Format(localized, parameters);
    }

    public static string Translate(ResourceManager resourceManager, string translationKey, params object[] parameters)
    {
        string? translation = TranslateToCulture(resourceManager, CultureInfo.CurrentUICulture, translationKey, parameters);
        if (!string.IsNullOrEmpty(translation))
            return translation;
        return TranslateToCulture(resourceManager, CultureInfo.InvariantCulture, translationKey, parameters);
    }
}
