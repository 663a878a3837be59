/*
 * Immutable pair of a language name and a language code. Both must be non-empty, and the text
 * passed to Check.NotEmpty is a message rather than a parameter name.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.Taxonomy
{
    internal class LanguageInfo
    {
        public readonly string Name;
        public readonly string Code;
        public LanguageInfo(string name, string code)
        {
            Check.NotEmpty(name, "Language Name cannot be empty");
            Check.NotEmpty(code, "Language Code cannot be empty");

            Name = name;
            Code = code;
        }
    }
}
