/*
 * Masks secret values in a JSON configuration object with a fixed placeholder, and later puts the
 * stored secrets back into an edited copy wherever the placeholder was left untouched. Both
 * methods walk the configuration entries recursively. They match each entry's Key to a property at
 * the same depth of the token and change the token in place.
 */
using System.Collections.Generic;
using UiPath.Platform.Configuration.Abstractions;
using Newtonsoft.Json.Linq;

namespace UiPath.Platform.Configuration.Util;

public static class ConfigurationUtil
{
    /// <summary>
    /// MergeSecrets treats a new value equal to this exact string as unchanged.
    /// </summary>
    public static readonly string PasswordPlaceholder = new('•', 20);

    public static void RedactSecrets(IEnumerable<ConfigurationEntry> configuration, JToken token)
    {
        if (token == null)
            return;
        foreach (var entry in configuration)
        {
            if (entry is ConfigurationValue value)
            {
                // Taking Parent of the indexed value reaches the JProperty so its value can be
                // replaced, and a missing key gives null and is skipped.
                if (value.ValueType == ConfigurationValueType.Secret)
                    if (token[entry.Key]?.Parent is JProperty p)
                        p.Value = PasswordPlaceholder;
            }
            else if (entry is ConfigurationSection section)
            {
                // A missing nested key passes null, which the guard above turns into a no-op.
                RedactSecrets(section.Configurations, token[entry.Key]);
            }
        }
    }

    public static void MergeSecrets(IEnumerable<ConfigurationEntry> configuration, JToken? newToken, JToken? oldToken)
    {
        if (newToken == null || oldToken == null)
            return;
        foreach (var entry in configuration)
        {
            if (entry is ConfigurationValue value)
            {
                if (value.ValueType == ConfigurationValueType.Secret)
                {
                    string? oldValue = null;
                    // Only string old values are restored, so a stored number leaves the
                    // placeholder in place.
                    if (oldToken[entry.Key]?.Parent is JProperty op && op.Value.Type == JTokenType.String)
                    {
                        oldValue = (string)op.Value;
                    }
                    if (oldValue != null)
                    {
                        // A value that differs from the placeholder was edited and is kept.
                        if (newToken[entry.Key]?.Parent is JProperty p && p.Value.Type == JTokenType.String && (string)p.Value == PasswordPlaceholder)
                            p.Value = oldValue;
                    }
                }
            }
            else if (entry is ConfigurationSection section)
            {
                // If either token lacks the section, recursion stops there.
                MergeSecrets(section.Configurations, newToken[entry.Key], oldToken[entry.Key]);
            }
        }
    }
}
