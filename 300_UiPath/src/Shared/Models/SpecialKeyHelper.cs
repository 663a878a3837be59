/*
 * Detects special-key markup of the form [action(key)], where action is k, d or u and key is a
 * SpecialKey member name matched without regard to case. IsKeyPressUsed looks only for the
 * [k(...)] form. IsSpecialKeyUsed accepts any bracket holding one or more chained actions, such as
 * [d(ctrl)u(ctrl)].
 */
using System;

namespace UiPath.Shared.Models
{
    public static class SpecialKeyHelper
    {
        public const string Prefix = "[k(";
        public const string Suffix = ")]";
        private const string KeyPress = "k";
        private const string KeyDown = "d";
        private const string KeyUp = "u";

        internal static bool IsKeyPressUsed(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            int keyActionStart = -1;
            int keyActionEnd;
            int textLength = text.Length;

            // Each pass resumes one character past the previous body start, so a body that fails
            // to parse does not stop later prefixes from being found.
            while ((keyActionStart = keyActionStart + 1) < textLength && (keyActionStart = text.IndexOf(Prefix, keyActionStart)) != -1)
            {
                keyActionStart += Prefix.Length;

                // In "a[k(tab)]", the body runs from index 4 to the ")]" at 7, giving "tab", which
                // parses.
                if ((keyActionEnd = text.IndexOf(Suffix, keyActionStart)) != -1 && Enum.TryParse(text.Substring(keyActionStart, keyActionEnd - keyActionStart), true, out SpecialKey spKey))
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

            int next = -1;
            int textLength = text.Length;

            while ((next = next + 1) < textLength && (next = text.IndexOf("[", next)) != -1)
            {
                next++;

                // The ")]" check only proves that a suffix exists later. IsSpecialKey does the
                // real validation, starting at the character after "[".
                if (text.IndexOf(Suffix, next) != -1 && IsSpecialKey(text, next))
                    return true;
            }

            return false;
        }

        private static bool IsSpecialKey(string text, int keyActionStart)
        {
            int nextParentheses;

            while ((nextParentheses = text.IndexOf("(", keyActionStart + 1)) != -1)
            {
                if (!IsValidKeyAction(text.Substring(keyActionStart, nextParentheses - keyActionStart))) return false;
                nextParentheses++;

                int closeKeyIndex;
                if ((closeKeyIndex = text.IndexOf(")", nextParentheses)) == -1) return false;
                if (!Enum.TryParse(text.Substring(nextParentheses, closeKeyIndex - nextParentheses), true, out SpecialKey spKey)) return false;

                keyActionStart = closeKeyIndex + 1;
                // Stops at "]". Otherwise the next action starts right after ")", as with the u in
                // "[d(ctrl)u(ctrl)]".
                if (keyActionStart < text.Length && text[keyActionStart] == ']') break;
            }

            // Passes only if ")]" starts just before keyActionStart. If no "(" was found on the
            // first pass, that character is the "[" and the result is false.
            return text.Substring(keyActionStart - 1, Suffix.Length) == Suffix;
        }

        private static bool  IsValidKeyAction(string action)
        {
            return action == KeyPress || action == KeyDown || action == KeyUp;
        }
    }
}
