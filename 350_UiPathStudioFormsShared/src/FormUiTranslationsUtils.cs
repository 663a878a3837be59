/*
 * Pairs the current thread's UI culture name with that culture's string resources, read from the
 * given resource manager as a key-to-text dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Threading;

namespace UiPath.Studio.Forms.Shared;

public static class FormUiTranslationsUtils
{
    public static Tuple<string, Dictionary<string, string>> GetIso18Info(ResourceManager resourceManager)
    {
        CultureInfo currentUICulture = Thread.CurrentThread.CurrentUICulture;
        string name = currentUICulture.Name;
        // Without parent fallback, a culture such as "fr-FR" with no resources of its own returns
        // null here, which yields an empty dictionary.
        ResourceSet resourceSet = resourceManager.GetResourceSet(currentUICulture, createIfNotExists: true, tryParents: false);

        var translation = resourceSet?
            .Cast<System.Collections.DictionaryEntry>()
            .ToDictionary(
                r => r.Key.ToString() ?? string.Empty,
                r => r.Value?.ToString() ?? string.Empty);

        return Tuple.Create(name, translation ?? new Dictionary<string, string>());
    }
}
