/*
 * Bit flags combined per element; each named value is a separate bit, and Default means no bit
 * set.
 */
using System;

namespace UiPath.Shared.Recorder.Design.ViewModels.Contracts
{
    [Flags]
    internal enum ElementState
    {
        Default = 0,
        Hover = 1 << 0,
        Selected = 1 << 1,
        Duplicate = 1 << 2,
        Invalid = 1 << 3,
        Faded = 1 << 4,
        ReadOnly = 1 << 5,
        IdleSelected = 1 << 6,
    }
}
