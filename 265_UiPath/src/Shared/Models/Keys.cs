/*
 * Builds and recognizes bracketed key tokens in text. ToKeyPress wraps an enum's
 * DescriptionAttribute text as a lowercase "[k(...)]" token. IsKeyPressUsed accepts only that
 * single-press form. IsSpecialKeyUsed, through IsSpecialKey and IsValidKeyAction, accepts a chain
 * of k, d and u actions inside one pair of brackets, with key names matched case-insensitively
 * against SpecialKey names.
 */
using System;
using System.ComponentModel;

namespace UiPath.Shared.Models
{
    public static class SpecialKeyExtensions
    {
        public static string ToKeyPress(this SpecialKey key)
        {
            // With no DescriptionAttribute the description is null and the token becomes "[k()]";
            // the whole token is lowercased.
            var text = $"[k({key.GetDescription()})]";
            return text.ToLowerInvariant();
        }

        public static string GetDescription(this Enum value)
        {
            var type = value.GetType();
            // GetName returns null for values that are not a single named member, so those, and
            // members lacking a DescriptionAttribute, return null.
            var name = Enum.GetName(type, value);
            var field = name != null ? type.GetField(name) : null;

            if (name != null && field != null)
            {
                return (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute descriptionAttribute) ? descriptionAttribute.Description : null;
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
        /// Checks if one of the special keys are used in the expected format in the given string.
        /// </summary>
        internal static bool IsKeyPressUsed(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            var prefixStart = -1;

            // Each pass resumes one character past the last position, so every "[k(" occurrence is
            // tried. For "x[k(tab)]" the name runs from 4 to the ")]" at 7, and "tab" must parse
            // as a SpecialKey name.
            while ((prefixStart = prefixStart + 1) < text.Length && (prefixStart = text.IndexOf(Prefix, prefixStart)) != -1)
            {
                prefixStart += Prefix.Length;
                int suffixStart;
                if ((suffixStart = text.IndexOf(Suffix, prefixStart)) != -1 && Enum.TryParse(text.Substring(prefixStart, suffixStart - prefixStart), true, out SpecialKey _))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if any of the special keys are used in the expected format in the given string.
        /// </summary>
        internal static bool IsSpecialKeyUsed(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            var keyActionStart = -1;

            // Any "[" starts a candidate; IsSpecialKey receives the index just after it.
            while ((keyActionStart = keyActionStart + 1) < text.Length && (keyActionStart = text.IndexOf("[", keyActionStart)) != -1)
            {
                keyActionStart++;

                // make sure we have an enclosing ‘]’
                if (text.IndexOf(Suffix, keyActionStart) != -1 && IsSpecialKey(text, keyActionStart))
                {
                    return true;
                }
            }

            return false;
        }

        private static bool IsSpecialKey(string text, int keyActionStart)
        {
            int keyNameStart;

            // look for start of nested key
            while ((keyNameStart = text.IndexOf("(", keyActionStart + 1)) != -1)
            {
                // Actions are compared exactly, so "K" fails while key names ignore case;
                // searching from one past the start keeps the action non-empty.
                if (!IsValidKeyAction(text.Substring(keyActionStart, keyNameStart - keyActionStart)))
                {
                    return false;
                }

                keyNameStart++;

                int keyNameEnd;

                // make sure it has a complete end ‘)’ charater
                if ((keyNameEnd = text.IndexOf(")", keyNameStart)) == -1)
                {
                    return false;
                }

                // validate key name
                if (!Enum.TryParse(text.Substring(keyNameStart, keyNameEnd - keyNameStart), true, out SpecialKey _))
                {
                    return false;
                }

                // For "[d(shift)k(a)]", after "shift" this lands on "k", so another group is read;
                // after "a" it lands on "]".
                keyActionStart = keyNameEnd + 1;

                // stop at the closing ']' of this chain
                if (keyActionStart < text.Length && text[keyActionStart] == ']')
                {
                    break;
                }
            }

            // True only when the chain ended on ")]"; running out of "(" leaves a pair that does
            // not match.
            return text.Substring(keyActionStart - 1, Suffix.Length) == Suffix;
        }

        private static bool IsValidKeyAction(string action)
        {
            return action == KeyPress || action == KeyDown || action == KeyUp;
        }
    }
}
