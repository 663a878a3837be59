using System;
using System.Text;
using System.Windows.Input;

namespace UiPath.Studio.Shell.Terminal
{
    /// <summary>
    /// Pure translation of a WPF key + modifier combination into VT100/xterm byte sequences.
    /// No WPF objects are retained — this class only maps Key/ModifierKeys values to the
    /// standard escape sequences xterm-compatible applications expect over SSH/PTY.
    /// </summary>
    internal static class TerminalKeyMap
    {
        private const byte Esc = 0x1B;

        public static byte[] Resolve(Key key, ModifierKeys mods)
        {
            bool ctrl = mods.HasFlag(ModifierKeys.Control);
            bool alt = mods.HasFlag(ModifierKeys.Alt);
            bool shift = mods.HasFlag(ModifierKeys.Shift);

            // --- Ctrl combinations ---
            if (ctrl)
            {
                // Ctrl+letter: Key.A (44) .. Key.Z (69) → 0x01..0x1A
                if (key >= Key.A && key <= Key.Z)
                {
                    if (shift && !alt)
                    {
                        // Ctrl+Shift+letter is not forwarded
                        return Array.Empty<byte>();
                    }
                    // Key.A maps to 0x01 (Ctrl+A), Key.C to 0x03, Key.Z to 0x1A; this relies on
                    // Key.A..Key.Z being contiguous.
                    byte b = (byte)((int)(key - Key.A) + 1);
                    // Ctrl+Alt+letter is sent as ESC followed by the control byte, the usual meta
                    // prefix.
                    if (alt) { return new[] { Esc, b }; }
                    return new[] { b };
                }

                // Ctrl+Left → word left
                if (key == Key.Left && !alt && !shift)
                {
                    // Modifier parameter 5 is 1 plus 4 for Ctrl, matching the encoding in
                    // BuildFunctionKeySequence.
                    return Encoding.ASCII.GetBytes("\x1B[1;5D");
                }
                // Ctrl+Right → word right
                if (key == Key.Right && !alt && !shift)
                {
                    return Encoding.ASCII.GetBytes("\x1B[1;5C");
                }
                // Ctrl+Backspace → \x17 (erase previous word)
                if (key == Key.Back && !alt && !shift)
                {
                    return new[] { (byte)0x17 };
                }

                // Ctrl+Space / Ctrl+punctuation → control byte
                if (!alt)
                {
                    byte? ctrlByte = GetControlByte(key);
                    if (ctrlByte.HasValue)
                    {
                        // Shift with these keys sends nothing rather than the unshifted control
                        // byte.
                        return shift ? Array.Empty<byte>() : new[] { ctrlByte.Value };
                    }
                }
            }

            // --- Alt combinations (no Ctrl) ---
            if (alt && !ctrl)
            {
                // Alt+letter: Key.A (44) .. Key.Z (69)
                if (key >= Key.A && key <= Key.Z)
                {
                    // Shift picks the upper-case letter: Alt+Shift+B sends ESC 'B', Alt+B sends
                    // ESC 'b'.
                    byte baseAsc = shift ? (byte)'A' : (byte)'a';
                    byte b = (byte)(baseAsc + ((int)(key - Key.A)));
                    return new[] { Esc, b };
                }
            }

            // --- Function keys (F1..F12) ---
            if (key >= Key.F1 && key <= Key.F12)
            {
                // Reached for any modifier mix, including none, so an unmodified F-key still
                // produces a sequence here.
                return BuildFunctionKeySequence(key, mods);
            }

            // Keys not handled here return an empty array.
            return Array.Empty<byte>();
        }

        private static byte? GetControlByte(Key key)
        {
            switch (key)
            {
                case Key.Space:            return 0x00; // Ctrl+Space → NUL
                case Key.OemOpenBrackets:  return 0x1B; // Ctrl+[ → ESC
                case Key.OemPipe:          return 0x1C; // Ctrl+\ → FS
                // Both keys yield FS because which one carries the backslash depends on the
                // keyboard layout.
                case Key.OemBackslash:     return 0x1C; // Ctrl+\ → FS
                case Key.OemCloseBrackets: return 0x1D; // Ctrl+] → GS
                case Key.OemTilde:         return 0x00; // Ctrl+` → NUL
                default:                   return null;
            }
        }

        private static byte[] BuildFunctionKeySequence(Key key, ModifierKeys mods)
        {
            // xterm modifier parameter is 1 plus the bit sum, e.g. Ctrl+Shift gives 1+4+1 = 6, so
            // Ctrl+Shift+F5 sends ESC[15;6~.
            int modBits =
                1
                + (mods.HasFlag(ModifierKeys.Control) ? 0x4 : 0)
                + (mods.HasFlag(ModifierKeys.Alt)     ? 0x2 : 0)
                + (mods.HasFlag(ModifierKeys.Shift)   ? 0x1 : 0);

            // F1..F4 send SS3 (ESC O P..S) when unmodified, but switch to CSI 1;mod with the same
            // letter when modified, e.g. Shift+F2 sends ESC[1;2Q.
            if (key <= Key.F4)
            {
                char letter = (char)('P' + (key - Key.F1)); // F1→P, F2→Q, F3→R, F4→S
                if (modBits == 1)
                {
                    return Encoding.ASCII.GetBytes($"\x1BO{letter}");
                }
                return Encoding.ASCII.GetBytes($"\x1B[1;{modBits}{letter}");
            }

            // F5..F12 use the CSI numbered form (VT220 keypad functions)
            int csiCode = key switch
            {
                Key.F5  => 15,
                Key.F6  => 17,
                Key.F7  => 18,
                Key.F8  => 19,
                Key.F9  => 20,
                Key.F10 => 21,
                Key.F11 => 23,
                Key.F12 => 24,
                _ => 0
            };

            if (modBits == 1)
            {
                return Encoding.ASCII.GetBytes($"\x1B[{csiCode}~");
            }
            return Encoding.ASCII.GetBytes($"\x1B[{csiCode};{modBits}~");
        }
    }
}
