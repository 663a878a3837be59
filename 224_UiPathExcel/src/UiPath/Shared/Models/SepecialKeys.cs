/*
 * Formats and detects special-key markup in text. SpecialKeyExtensions turns a SpecialKey into the
 * lowercase form "[k(description)]" using its DescriptionAttribute. SpecialKeyHelper scans strings
 * either for that key-press form or for any bracketed chain of k, d or u actions. In such a chain,
 * each action is followed by a parenthesized name that parses as a SpecialKey.
 */
using System;
using System.ComponentModel;

namespace UiPath.Shared.Models
{
    public static class SpecialKeyExtensions
    {
        /// <summary>
        /// The whole token is lowercased. A key without a description leaves the middle empty,
        /// giving "[k()]".
        /// </summary>
        public static string ToKeyPress(this SpecialKey key)
        {
            return $"[k({key.GetDescription()})]".ToLowerInvariant();
        }

        /// <summary>
        /// Returns null when the value is not a single defined member, so GetName returns null, or
        /// when its field has no DescriptionAttribute.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var type = value.GetType();
            var name = Enum.GetName(type, value);
            var field = name != null ? type.GetField(name) : null;

            if (name != null && field != null)
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attr)
                {
                    return attr.Description;
                }
            }

            return null;
        }
    }

    public static class SpecialKeyHelper
    {
        public const string Prefix = "[k(";
        public const string Suffix = ")]";

        private const string KeyPress = "k";
        private const string KeyDown = "d";
        private const string KeyUp = "u";

        /// <summary>
        /// Tests each "[k(" occurrence: the text up to the next ")]" is parsed as a SpecialKey
        /// name, ignoring case. Example: "a[k(enter)]" takes "enter" and returns true if that name
        /// parses.
        /// </summary>
        internal static bool IsKeyPressUsed(string text)
        {
            if (String.IsNullOrEmpty(text))
                return false;

            int startIndex = -1;
            int textLength = text.Length;
            // The pre-increment starts the first search at 0 and each later search one past the
            // end of the previous prefix, so the same prefix is not found again.
            while (++startIndex < textLength && ((startIndex = text.IndexOf(Prefix, startIndex)) != -1))
            {
                startIndex += Prefix.Length;
                int suffixIndex = text.IndexOf(Suffix, startIndex);
                if (suffixIndex != -1)
                {
                    if (Enum.TryParse(text.Substring(startIndex, suffixIndex - startIndex), true, out SpecialKey result))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Each '[' is a candidate start, and it is examined only when ")]" appears somewhere after
        /// it.
        /// </summary>
        internal static bool IsSpecialKeyUsed(string text)
        {
            if (String.IsNullOrEmpty(text))
                return false;

            int startIndex = -1;
            int textLength = text.Length;
            while (++startIndex < textLength && ((startIndex = text.IndexOf("[", startIndex)) != -1))
            {
                startIndex++;
                if (text.IndexOf(Suffix, startIndex) != -1 && IsSpecialKey(text, startIndex))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks a chain such as "d(shift)k(a)u(shift)]" that starts after '['. Each action before
        /// '(' must be k, d or u, and each name before ')' must parse. The walk stops at a ']'
        /// right after a ')'. The final check requires ")]" to close the last key, so a chain with
        /// no '(' fails.
        /// </summary>
        private static bool IsSpecialKey(string text, int keyActionStart)
        {
            int keyCodeStart;
            while ((keyCodeStart = text.IndexOf("(", keyActionStart + 1)) != -1)
            {
                if (IsValidKeyAction(text.Substring(keyActionStart, keyCodeStart - keyActionStart)) == false)
                {
                    return false;
                }

                keyCodeStart++;
                var keyCodeEnd = text.IndexOf(")", keyCodeStart);
                if (keyCodeEnd == -1)
                {
                    return false;
                }


                if (Enum.TryParse(text.Substring(keyCodeStart, keyCodeEnd - keyCodeStart), true, out SpecialKey parsedKey) == false)
                {
                    return false;
                }

                keyActionStart = keyCodeEnd + 1;
                if (keyActionStart < text.Length && text[keyActionStart] == ']')
                {
                    break;
                }
            }

            return text.Substring(keyActionStart - 1, Suffix.Length) == Suffix;
        }

        private static bool IsValidKeyAction(string action)
        {
            return action == KeyPress || action == KeyDown || action == KeyUp;
        }
    }
}
