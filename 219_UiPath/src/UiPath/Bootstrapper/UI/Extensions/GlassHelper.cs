/*
 * Interop definitions matching the native window-theme options structure and its non-client flags,
 * laid out so they can be marshalled as one 8-byte block.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace UiPath.Bootstrapper.UI.Extensions
{
    enum WINDOWTHEMEATTRIBUTETYPE : uint
    {
        WTA_NONCLIENT = 1
    }

    [Flags]
    enum WTNCA : uint
    {
        /// <summary>
        /// Each flag occupies a separate bit, so the values combine with bitwise OR; VALIDBITS
        /// evaluates to 0xF.
        /// </summary>
        NODRAWCAPTION = 0x00000001,
        NODRAWICON = 0x00000002,
        NOSYSMENU = 0x00000004,
        NOMIRRORHELP = 0x00000008,
        // this one is the sum of all the others
        VALIDBITS = NODRAWCAPTION | NODRAWICON | NOSYSMENU | NOMIRRORHELP
    }

    /// <summary>
    /// Explicit layout pins dwFlags at byte 0 and dwMask at byte 4, each 4 bytes wide because WTNCA
    /// is a uint, which yields the 8 bytes that Size states.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct WTA_OPTIONS
    {
        [FieldOffset(0)]
        public WTNCA dwFlags;
        [FieldOffset(4)]
        public WTNCA dwMask;

        public const uint Size = 8;
    }
}
