/*
 * Holds one resource entry as an immutable pair of key and translated text, with both values
 * passed to Check.NotNull when constructed.
 */
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Localization
{
    internal class TranslatedString
    {
        public string Key { get; }

        public string Translation { get; }

        public TranslatedString(string key, string translation)
        {
            Check.NotNull(key, nameof(key));
            Check.NotNull(translation, nameof(translation));

            Key = key;
            Translation = translation;
        }
    }
}
