/*
 * Immutable request naming an element to indicate, three opt-in flags that default to false, and
 * window handles that default to null.
 */
using System;

namespace UiPath.Semantic.Activities.Models
{
    internal record ComputerVisionRequest
    {
        public IndicateElementData IndicateElement { get; init; }
        public bool CollectInputBoxWithDriver { get; init; } = false;
        public bool CollectDropDownWithDriver { get; init; } = false;
        public bool EnableTextBasedTargets { get; init; } = false;
        public IntPtr[] WindowHandles { get; init; } = null;
    }
}
