/*
 * Holds one translated string under a resource key and looks up display names for resource kinds
 * and types. Keys are the service name, an underscore, then a dotted suffix. When no translation
 * is found, a lookup falls back to the kind or type itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace UiPath.ResourceBuilder.Models;

public class ServiceTranslations
{
    public ServiceTranslations()
    {
    }

    public ServiceTranslations(string key, string value)
    {
        ResourceKey = key;
        ResourceValue = value;
    }
    [Required]
    public string ResourceKey { get; set; }
    public string ResourceValue { get; set; }

    /// <summary>
    /// For service "svc" and key "Queue.kind.singular" this gives "svc_Queue.kind.singular".
    /// </summary>
    public static string GetResourceKey(string serviceName, string key)
    {
        return $"{serviceName}_{key}";
    }

    public static string GetResourceKindDisplayName(
        Dictionary<string, ServiceTranslations> translations,
        string serviceName,
        string kind)
    {
        return GetResourceOrDefault(
            translations,
            serviceName,
            $"{kind}.kind.singular",
            defaultDisplayName: kind);
    }

    public static string GetResourceKindPluralDisplayName(
        Dictionary<string, ServiceTranslations> translations,
        string serviceName,
        string kind)
    {
        return GetResourceOrDefault(
            translations,
            serviceName,
            $"{kind}.kind.plural",
            defaultDisplayName: kind);
    }

    /// <summary>
    /// Kind "Queue" and type "T1" look up "svc_Queue.T1.type" and fall back to "T1".
    /// </summary>
    public static string GetResourceTypeDisplayName(
        Dictionary<string, ServiceTranslations> translations,
        string serviceName,
        string kind,
        string type)
    {
        return GetResourceOrDefault(
            translations,
            serviceName,
            $"{kind}.{type}.type",
            defaultDisplayName: type);
    }

    /// <summary>
    /// Scans every entry and compares keys ignoring case, so a match does not depend on the
    /// dictionary's own comparer, at the cost of a linear search. A missing entry or a null value
    /// or ResourceValue gives the default, and a null default gives an empty string.
    /// </summary>
    private static string GetResourceOrDefault(
        Dictionary<string, ServiceTranslations> translations,
        string serviceName,
        string key,
        string defaultDisplayName)
    {
        string displayName = translations.FirstOrDefault(t =>
            string.Equals(
                t.Key,
                GetResourceKey(serviceName, key),
                StringComparison.OrdinalIgnoreCase)
        ).Value?.ResourceValue;
        return displayName ?? defaultDisplayName ?? string.Empty;
    }
}
