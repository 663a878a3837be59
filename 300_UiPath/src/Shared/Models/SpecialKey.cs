/*
 * Names the special keys used in keystroke text. Each member's Description is the key name that
 * ToKeyPress lowercases and wraps, while member names are what SpecialKeyHelper parses
 * case-insensitively inside brackets. Several members share a number, so at runtime they are the
 * same enum value.
 */
using System.ComponentModel;

namespace UiPath.Shared.Models
{
    public enum SpecialKey
    {
        /// <summary>
        /// Values are not consecutive or ordered by name. Enum.TryParse in SpecialKeyHelper also
        /// accepts a numeric string as the key name.
        /// </summary>
        [Description("Add")]
        Add = 85,
        [Description("Alt")]
        Alt = 120,
        /// <summary>
        /// LAlt equals Alt (120) and has the same description, so either name yields "[k(alt)]".
        /// RAlt is a separate value.
        /// </summary>
        [Description("Alt")]
        LAlt = 120,
        [Description("RAlt")]
        RAlt = 121,
        [Description("Back")]
        Back = 2,
        [Description("Break")]
        Break = 7,
        [Description("Caps")]
        Caps = 8,
        [Description("Comma")]
        Comma = 142,
        [Description("Ctrl")]
        Ctrl = 118,
        /// <summary>
        /// LCtrl equals Ctrl (118) in the same way, giving "[k(ctrl)]". RCtrl stays distinct.
        /// </summary>
        [Description("Ctrl")]
        LCtrl = 118,
        [Description("RCtrl")]
        RCtrl = 119,
        [Description("Decimal")]
        Decimal = 88,
        [Description("Del")]
        Del = 32,
        [Description("Div")]
        Div = 89,
        [Description("Down")]
        Down = 26,
        [Description("End")]
        End = 21,
        [Description("Enter")]
        Enter = 6,
        /// <summary>
        /// NumEnter equals Enter (6), so the two cannot be told apart, and both produce
        /// "[k(enter)]".
        /// </summary>
        [Description("Enter")]
        NumEnter = 6,
        [Description("Esc")]
        Esc = 13,
        [Description("F1")]
        F1 = 90,
        [Description("F2")]
        F2 = 91,
        [Description("F3")]
        F3 = 92,
        [Description("F4")]
        F4 = 93,
        [Description("F5")]
        F5 = 94,
        [Description("F6")]
        F6 = 95,
        [Description("F7")]
        F7 = 96,
        [Description("F8")]
        F8 = 97,
        [Description("F9")]
        F9 = 98,
        [Description("F10")]
        F10 = 99,
        [Description("F11")]
        F11 = 100,
        [Description("F12")]
        F12 = 101,
        [Description("Home")]
        Home = 22,
        [Description("Ins")]
        Ins = 31,
        [Description("Left")]
        Left = 23,
        [Description("Minus")]
        Minus = 143,
        [Description("Mul")]
        Mul = 84,
        /// <summary>
        /// Num is a separate member from the digit keys Num0 to Num9, which run from 74 to 83 in
        /// order.
        /// </summary>
        [Description("Num")]
        Num = 114,
        [Description("Num0")]
        Num0 = 74,
        [Description("Num1")]
        Num1 = 75,
        [Description("Num2")]
        Num2 = 76,
        [Description("Num3")]
        Num3 = 77,
        [Description("Num4")]
        Num4 = 78,
        [Description("Num5")]
        Num5 = 79,
        [Description("Num6")]
        Num6 = 80,
        [Description("Num7")]
        Num7 = 81,
        [Description("Num8")]
        Num8 = 82,
        [Description("Num9")]
        Num9 = 83,
        [Description("Oem1")]
        Oem1 = 140,
        [Description("Oem2")]
        Oem2 = 145,
        [Description("Oem3")]
        Oem3 = 146,
        [Description("Oem4")]
        Oem4 = 149,
        [Description("Oem5")]
        Oem5 = 150,
        [Description("Oem6")]
        Oem6 = 151,
        [Description("Oem7")]
        Oem7 = 152,
        [Description("Oem8")]
        Oem8 = 153,
        /// <summary>
        /// Pause has value 7, the same as Break, so the two names denote one value.
        /// </summary>
        [Description("Pause")]
        Pause = 7,
        [Description("PgUp")]
        PgUp = 19,
        [Description("PgDn")]
        PgDn = 20,
        [Description("Right")]
        Right = 25,
        [Description("Scroll")]
        Scroll = 115,
        [Description("Shift")]
        Shift = 116,
        /// <summary>
        /// LShift equals Shift (116). RShift below is distinct.
        /// </summary>
        [Description("Shift")]
        LShift = 116,
        [Description("RShift")]
        RShift = 117,
        [Description("Sleep")]
        Sleep = 73,
        [Description("Sub")]
        Sub = 87,
        [Description("Tab")]
        Tab = 3,
        [Description("Up")]
        Up = 24,
        [Description("LWin")]
        LWin = 70,
        [Description("RWin")]
        RWin = 71
    }
}
