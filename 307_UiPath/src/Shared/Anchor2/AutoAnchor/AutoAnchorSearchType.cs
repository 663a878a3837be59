/*
 * Bit flags for search directions. Each value is a power of two so that flags combine; for
 * example, Left | Top is 5.
 */
using System;

namespace UiPath.Shared.Anchor2.AutoAnchor
{
    [Flags]
    public enum AutoAnchorSearchType
    {
        None = 0,
        Left = 1,
        Right = 2,
        Top = 4,
        Bottom = 8,
        Inner = 16,
        ContainedBy = 32,
    }
}
