/*
 * Builds a short display label for a WPF key. Enter-like keys and numeric keypad keys get fixed
 * labels. Any other key is passed through the native keyboard layout to get the character it
 * types, and the enum name is used as a fallback.
 */
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Input;

namespace UiPath.Agent.Utilities
{
    public static class Win32Wrapper
    {
        /// <summary>
        /// ToUnicode expects a 256-byte key-state array. An all-zero array means no modifier is
        /// held, so the unshifted character is returned.
        /// </summary>
        const int _keyboardStateBufferSize = 256;

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(System.IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern int ToUnicode(
            uint wVirtKey,
            uint wScanCode,
            byte[] lpKeyState,
            [Out, MarshalAs(UnmanagedType.LPWStr)]
            StringBuilder pwszBuff,
            int cchBuff,
            uint wFlags);

        [DllImport("user32.dll")]
        static extern uint MapVirtualKey(uint uCode, uint uMapType);

        public static string GetStringFromKey(Key key)
        {
            if (new[] { Key.Back, Key.Return, Key.Space, Key.Escape }.Contains(key))
            {
                return key.ToString();
            }

            if (key >= Key.NumPad0 && key <= Key.NumPad9)
            {
                // This relies on the keypad keys being contiguous in the enum. For example,
                // NumPad7 minus NumPad0 gives 7, so the label is "Num 7".
                return $"Num {key - Key.NumPad0}";
            }
            if (key == Key.Divide)
            {
                return "Num /";
            }
            if (key == Key.Multiply)
            {
                return "Num *";
            }
            if (key == Key.Subtract)
            {
                return "Num -";
            }
            if (key == Key.Add)
            {
                return "Num +";
            }
            if (key == Key.Decimal)
            {
                return "Num .";
            }


            var vk = (uint)KeyInterop.VirtualKeyFromKey(key);
            var sb = new StringBuilder(2);
            // MapVirtualKey with map type 0 converts the virtual key into the scan code that
            // ToUnicode needs.
            var result = ToUnicode(vk, MapVirtualKey(vk, 0), new byte[_keyboardStateBufferSize], sb, sb.Capacity, 0);

            // ToUnicode returns 0 when the key has no character and a negative value for dead
            // keys. In both cases the enum name is used.
            if (result < 1 || sb.Length < 1)
            {
                return key.ToString();
            }

            // Only the first character is used, even when the buffer holds two.
            return sb[0].ToString();
        }
    }
}
