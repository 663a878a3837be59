/*
 * Defines the special keys that typed text may embed, each tagged with a Description name, and the
 * rules for spotting them. SpecialKeyExtensions renders a key as a key-press token: its
 * Description wrapped in "[k(" and ")]", lower-cased. SpecialKeyHelper scans text for tokens:
 * IsKeyPressUsed looks only for "[k(name)]", while IsSpecialKeyUsed also accepts groups chaining
 * k, d and u actions, such as "[d(ctrl)u(ctrl)]". Key names are matched against enum member names
 * ignoring case, not against Description text.
 */
using System;

namespace UiPath.Shared.Models
{
    public enum SpecialKey
    {
        #region # Common 

        [System.ComponentModel.Description("Add")]
        Add = 85,
        /// <summary>
        /// Alt is an alias holding LAlt's value, and both carry the description "Alt", so
        /// GetDescription gives "Alt" whichever name Enum.GetName picks; Ctrl, Enter and Shift are
        /// aliased the same way.
        /// </summary>
        [System.ComponentModel.Description("Alt")]
        Alt = LAlt,
        [System.ComponentModel.Description("Alt")]
        LAlt = 120,
        [System.ComponentModel.Description("RAlt")]
        RAlt = 121,
        [System.ComponentModel.Description("Back")]
        Back = 2,
        [System.ComponentModel.Description("Break")]
        Break = 7,
        [System.ComponentModel.Description("Caps")]
        Caps = 8,
        [System.ComponentModel.Description("Comma")]
        Comma = 142,
        [System.ComponentModel.Description("Ctrl")]
        Ctrl = LCtrl,
        [System.ComponentModel.Description("Ctrl")]
        LCtrl = 118,
        [System.ComponentModel.Description("RCtrl")]
        RCtrl = 119,
        [System.ComponentModel.Description("Decimal")]
        Decimal = 88,
        [System.ComponentModel.Description("Del")]
        Del = 32,
        [System.ComponentModel.Description("Div")]
        Div = 89,
        [System.ComponentModel.Description("Down")]
        Down = 26,
        [System.ComponentModel.Description("End")]
        End = 21,
        [System.ComponentModel.Description("Enter")]
        Enter = NumEnter,
        [System.ComponentModel.Description("Enter")]
        NumEnter = 6,
        [System.ComponentModel.Description("Esc")]
        Esc = 13,
        [System.ComponentModel.Description("F1")]
        F1 = 90,
        [System.ComponentModel.Description("F2")]
        F2 = 91,
        [System.ComponentModel.Description("F3")]
        F3 = 92,
        [System.ComponentModel.Description("F4")]
        F4 = 93,
        [System.ComponentModel.Description("F5")]
        F5 = 94,
        [System.ComponentModel.Description("F6")]
        F6 = 95,
        [System.ComponentModel.Description("F7")]
        F7 = 96,
        [System.ComponentModel.Description("F8")]
        F8 = 97,
        [System.ComponentModel.Description("F9")]
        F9 = 98,
        [System.ComponentModel.Description("F10")]
        F10 = 99,
        [System.ComponentModel.Description("F11")]
        F11 = 100,
        [System.ComponentModel.Description("F12")]
        F12 = 101,
        [System.ComponentModel.Description("Home")]
        Home = 22,
        [System.ComponentModel.Description("Ins")]
        Ins = 31,
        [System.ComponentModel.Description("Left")]
        Left = 23,
        [System.ComponentModel.Description("Minus")]
        Minus = 143,
        [System.ComponentModel.Description("Mul")]
        Mul = 84,
        [System.ComponentModel.Description("Num")]
        Num = 114,
        [System.ComponentModel.Description("Num0")]
        Num0 = 74,
        [System.ComponentModel.Description("Num1")]
        Num1 = 75,
        [System.ComponentModel.Description("Num2")]
        Num2 = 76,
        [System.ComponentModel.Description("Num3")]
        Num3 = 77,
        [System.ComponentModel.Description("Num4")]
        Num4 = 78,
        [System.ComponentModel.Description("Num5")]
        Num5 = 79,
        [System.ComponentModel.Description("Num6")]
        Num6 = 80,
        [System.ComponentModel.Description("Num7")]
        Num7 = 81,
        [System.ComponentModel.Description("Num8")]
        Num8 = 82,
        [System.ComponentModel.Description("Num9")]
        Num9 = 83,
        [System.ComponentModel.Description("Oem1")]
        Oem1 = 140,
        [System.ComponentModel.Description("Oem2")]
        Oem2 = 145,
        [System.ComponentModel.Description("Oem3")]
        Oem3 = 146,
        [System.ComponentModel.Description("Oem4")]
        Oem4 = 149,
        [System.ComponentModel.Description("Oem5")]
        Oem5 = 150,
        [System.ComponentModel.Description("Oem6")]
        Oem6 = 151,
        [System.ComponentModel.Description("Oem7")]
        Oem7 = 152,
        [System.ComponentModel.Description("Oem8")]
        Oem8 = 153,
        /// <summary>
        /// Pause takes Break's value, so the two cannot be told apart once stored, though their
        /// descriptions differ.
        /// </summary>
        [System.ComponentModel.Description("Pause")]
        Pause = Break,
        [System.ComponentModel.Description("PgUp")]
        PgUp = 19,
        [System.ComponentModel.Description("PgDn")]
        PgDn = 20,
        [System.ComponentModel.Description("Right")]
        Right = 25,
        [System.ComponentModel.Description("Scroll")]
        Scroll = 115,
        [System.ComponentModel.Description("Shift")]
        Shift = LShift,
        [System.ComponentModel.Description("Shift")]
        LShift = 116,
        [System.ComponentModel.Description("RShift")]
        RShift = 117,

        [System.ComponentModel.Description("Sleep")]
        Sleep = 73, /* https://msdn.microsoft.com/en-us/library/system.windows.input.key.aspx#F1_to_F24_unique_enumerations */
        [System.ComponentModel.Description("Sub")]
        Sub = 87,
        [System.ComponentModel.Description("Tab")]
        Tab = 3,
        [System.ComponentModel.Description("Up")]
        Up = 24,
        [System.ComponentModel.Description("LWin")]
        LWin = 70,
        [System.ComponentModel.Description("RWin")]
        RWin = 71,
        #endregion
    }
    public static class SpecialKeyExtensions
    {
        public static string ToKeyPress(this SpecialKey key)
        {
            // Example: SpecialKey.Tab gives "[k(Tab)]", lower-cased to "[k(tab)]". A value with no
            // defined name has a null description, which interpolates as empty, giving "[k()]".
            return $"{SpecialKeyHelper.Prefix}{key.GetDescription()}{SpecialKeyHelper.Suffix}".ToLowerInvariant();
        }

        /// <summary>
        /// Resolves the member's name, then its field, then reads DescriptionAttribute; returns
        /// null for undefined values or members without the attribute. Works for any enum type, and
        /// for a value shared by several names the result follows whichever name Enum.GetName
        /// returns.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            var field = name != null ? type.GetField(name) : null;
            if (name != null && field != null)
            {
                if (Attribute.GetCustomAttribute(field,
                    typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute attr)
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
        /// True when some "[k(" is followed by text up to the next ")]" that parses as a SpecialKey
        /// name ignoring case. Example: in "hi [k(ENTER)]" the prefix sits at 3, the name starts at
        /// 6 and ")]" is at 11, so "ENTER" parses and the result is true; a name that fails to
        /// parse makes the scan resume just after that prefix.
        /// </summary>
        internal static bool IsKeyPressUsed(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            var index = -1;
            var length = text.Length;
            // Pre-incrementing moves past the previous hit, and the < length test keeps IndexOf's
            // start index in range; a -1 from IndexOf ends the loop.
            while (++index < length && (index = text.IndexOf(Prefix, index)) != -1)
            {
                index += Prefix.Length;
                var endIndex = text.IndexOf(Suffix, index);
                if (endIndex != -1 && Enum.TryParse(text.Substring(index, endIndex - index), true, out SpecialKey key))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Scans for "[" characters; for one with ")]" somewhere after it, the position just past
        /// the bracket goes to IsSpecialKey, and the first group that validates makes the result
        /// true. Null or empty text is false.
        /// </summary>
        internal static bool IsSpecialKeyUsed(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            var index = -1;
            var length = text.Length;
            while (++index < length && (index = text.IndexOf("[", index)) != -1)
            {
                ++index;
                if (text.IndexOf(Suffix, index) != -1 && IsSpecialKey(text, index))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks a chain of action(key) pairs from keyActionStart, rejecting the group on a bad
        /// action, a missing ")" or an unparsable key name. Trace for "[d(ctrl)u(ctrl)]" from 1:
        /// "d" and "ctrl" pass and keyActionStart becomes 8; "u" and "ctrl" pass and it becomes 15,
        /// where "]" ends the loop; the text from 14 is ")]", so the result is true.
        /// </summary>
        private static bool IsSpecialKey(string text, int keyActionStart)
        {
            int start;
            // The search begins at keyActionStart + 1, so a single-character action is assumed.
            // The loop stops at the group's closing "]" or when no further "(" follows.
            while ((start = text.IndexOf("(", keyActionStart + 1)) != -1)
            {
                // The text from the action start up to "(" must be exactly k, d or u, so "kk(tab)"
                // or any gap before "(" fails.
                if (!IsValidKeyAction(text.Substring(keyActionStart, start - keyActionStart)))
                {
                    return false;
                }

                ++start;
                var end = text.IndexOf(")", start);
                if (end == -1)
                {
                    return false;
                }
                if (!Enum.TryParse(text.Substring(start, end - start), true, out SpecialKey key))
                {
                    return false;
                }

                // Continues right after ")"; a "]" there closes the group, otherwise the next
                // character is read as another action.
                keyActionStart = end + 1;
                if (keyActionStart < text.Length && text[keyActionStart] == ']')
                {
                    break;
                }
            }

            // Checks that the last ")" is followed by "]". If no "(" was found at all, this reads
            // the "[" and the character after it, which never equals ")]", so the result is false.
            return text.Substring(keyActionStart - 1, Suffix.Length) == Suffix;
        }

        /// <summary>
        /// Exact, case-sensitive comparison: "K(tab)" is rejected even though key names themselves
        /// parse ignoring case.
        /// </summary>
        private static bool IsValidKeyAction(string action)
        {
            return action == KeyPress
                   || action == KeyDown
                   || action == KeyUp;
        }
    }
}
