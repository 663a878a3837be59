/*
 * Detects special-key markup in text, such as "[k(key)]", where the action letter is k, d or u and
 * the key parses as a SpecialKey ignoring case. One check looks only for the key-press prefix. The
 * other tries every '[' and validates a chain of action(key) groups ending in ")]". Both return
 * true at the first valid match.
 */
using System;
using System.Linq;

namespace UiPath.Shared.Models
{
    public static class SpecialKeyHelper
    {
        /// <summary>
        /// SpecialKeyExtensions.ToKeyPress builds tags from Prefix and Suffix.
        /// </summary>
        public const string Prefix = "[k(";
        public const string Suffix = ")]";
        private const string KeyPress = "k";
        private const string KeyDown = "d";
        private const string KeyUp = "u";

        /// <summary>
        /// Returns whether there is at least one special key action
        /// </summary>
        internal static bool IsKeyPressUsed(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            var idx = -1;
            var len = text.Length;
            // The pre-increment makes each search start one past the last prefix end, and the
            // assignment in the condition jumps idx to the next prefix. In "a[k(x)]" the prefix is
            // found at 1, and the key text "x" runs from 4 up to the ")]" at 5. Enum.TryParse also
            // accepts numeric text, so "[k(12)]" matches.
            while ((idx = idx + 1) < len && (idx = text.IndexOf(Prefix, idx)) != -1)
            {
                idx = idx + Prefix.Length;
                var keyEndingTagIndex = text.IndexOf(Suffix, idx);
                if (keyEndingTagIndex != -1 && Enum.TryParse<SpecialKey>(text.Substring(idx, keyEndingTagIndex - idx), true, out var key))
                {
                    return true;
                }
            }
            return false;
        }
        
        internal static bool IsSpecialKeyUsed(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            var idx = -1;
            var len = text.Length;
            // idx is moved past each '[' so IsSpecialKey receives the index of the action letter.
            // A candidate is checked only when a ")]" appears somewhere after it.
            while ((idx = idx + 1) < len && (idx = text.IndexOf("[", idx)) != -1)
            {
                idx = idx + 1;

                var suffixIdx = text.IndexOf(Suffix, idx);
                if (suffixIdx != -1 && IsSpecialKey(text, idx))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Check if the text from keyActionStart until the end is a valid special key action string.
        /// e.g., [k(Ctrl)(AAA)] -> invalid
        /// </summary>
        private static bool IsSpecialKey(string text, int keyActionStart)
        {
            int openingSeparatorIndex;
            // Each pass reads the action between keyActionStart and the next '(', then the key up
            // to the next ')'. The loop stops when the character after ')' is ']'. For
            // "[d(X)u(X)]", with X a valid key, it checks d and then u, stops at ']', and finds
            // ")]" at the end.
            while ((openingSeparatorIndex = text.IndexOf("(", keyActionStart + 1)) != -1)
            {
                var action = text.Substring(keyActionStart, openingSeparatorIndex - keyActionStart);
                if (!IsValidKeyAction(action))
                {
                    return false;
                }

                openingSeparatorIndex = openingSeparatorIndex + 1;

                int closingSeparatorIndex;
                if ((closingSeparatorIndex = text.IndexOf(")", openingSeparatorIndex)) == -1)
                {
                    return false;
                }

                var potentialKey = text.Substring(openingSeparatorIndex, closingSeparatorIndex - openingSeparatorIndex);
                if (!Enum.TryParse<SpecialKey>(potentialKey, true, out var specialKey))
                {
                    return false;
                }

                keyActionStart = closingSeparatorIndex + 1;
                if (keyActionStart < text.Length && text[keyActionStart] == ']')
                {
                    break;
                }
            }

            // If no '(' follows the action, keyActionStart is unchanged and this reads the '['
            // itself, so the result is false.
            return text.Substring(keyActionStart - 1, Suffix.Length) == Suffix;
        }

        /// <summary>
        /// Action letters must be lowercase here, unlike key names, which are parsed ignoring case.
        /// </summary>
        private static bool IsValidKeyAction(string action) => action == KeyPress || action == KeyDown || action == KeyUp;
    }
}
