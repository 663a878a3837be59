using System.Collections.Generic;
using System.Linq;

namespace UiPath.Activities.System.Programming.String
{
    /// <summary>The default separators of Text To Left/Right: each name with the character that it stands for.</summary>
    internal static class SeparatorUtils
    {
        private static readonly Dictionary<string, string> Characters = new Dictionary<string, string>
        {
            ["NewLine"] = "\n",
            ["Space"] = " ",
            ["Tab"] = "\t",
            ["Comma"] = ",",
            ["Colon"] = ":",
            ["SemiColon"] = ";",
            ["EqualsSign"] = "=",
        };

        /// <summary>The character of a separator's name; null for a name that has none (Custom).</summary>
        public static string ToSeparatorCharacter(string separatorName)
        {
            return separatorName != null && Characters.TryGetValue(separatorName, out var character) ? character : null;
        }

        /// <summary>The separator's name for a character; null when it is no default separator.</summary>
        public static string ToSeparatorString(string separatorCharacter)
        {
            if (separatorCharacter == "\r\n")
                separatorCharacter = "\n";
            return Characters.FirstOrDefault(pair => pair.Value == separatorCharacter).Key;
        }
    }
}
