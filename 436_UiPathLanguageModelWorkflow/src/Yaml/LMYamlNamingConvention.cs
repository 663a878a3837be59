/*
 * Maps a .NET member name to a YAML key by lowercasing only its first character, so "DisplayName"
 * becomes "displayName" and "X" becomes "x"; null or empty input gives an empty string.
 */
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.Yaml
{
    internal sealed class LMYamlNamingConvention : INamingConvention
    {
        public static readonly INamingConvention Instance = new LMYamlNamingConvention();

        public string Apply(string value)
        {
            if (value == null || value == string.Empty)
            {
                return string.Empty;
            }

            if (value.Length > 1)
            {
                return $"{char.ToLowerInvariant(value[0])}{value.Substring(1)}";
            }

            return $"{char.ToLowerInvariant(value[0])}";
        }
    }
}
