/*
 * Declares bit-flag enums for key modifiers and input methods, a check-type enum, and small
 * interfaces that each expose one or a few properties shared by different activity classes. These
 * include an image target, scraped text and word data, an output window or browser, a target,
 * mouse timing options and a body action. These are declarations only and contain no behavior.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;

namespace UiPath.Core.Activities
{
    [Flags]
    public enum KeyModifiers
    {
        /// <summary>
        /// Each modifier is its own bit (1, 2, 4, 8), so modifiers combine; Ctrl|Shift is 2+4 = 6.
        /// </summary>
        None = 0, Alt = 1, Ctrl = 1 << 1, Shift = 1 << 2, Win = 1 << 3
    }

    [Flags]
    public enum MonitoringKeyModifiers
    {
        /// <summary>
        /// Any is UInt16.MaxValue, 65535, so all 16 low bits are set and it contains every other
        /// modifier bit.
        /// </summary>
        None = 0, Alt = 1, Ctrl = 1 << 1, Shift = 1 << 2, Win = 1 << 3, Any = UInt16.MaxValue
    }

    /// <summary>
    /// Input method.
    /// </summary>
    [Flags]
    public enum Input
    {
        /// <summary>
        /// Keyboard|Mouse combines to 3.
        /// </summary>
        Keyboard = 1, Mouse = 1 << 1,
        // No input: the trigger's validation rejects it.
        None = 0
    }

    public interface IDesignInfo
    {
        string InformativeScreenshot { get; set; }
    }

    public enum CheckType
    {
        Check,
        Uncheck,
        Toggle
    }

    public interface IImageActivity
    {
        ImageTarget Image { get; set; }
    }

    public interface IScrapeActivity
    {
        OutArgument Text { get; set; }

        OutArgument<System.Collections.Generic.IEnumerable<TextInfo>> WordsInfo { get; set; }
    }

    public interface IWindowContainer
    {
        OutArgument<Window> ApplicationWindow { get; set; }
    }

    public interface IBrowserContainer
    {
        OutArgument<Browser> UiBrowser { get; set; }
    }

    public interface ITargetActivity
    {
        Target Target { get; set; }
    }

    public interface IMouseActivity
    {
        CursorPosition CursorPosition { get; set; }

        InArgument<int> DelayBefore { get; set; }

        /// <summary>
        /// The designer shows this property as "DelayAfter", while code still uses the member name
        /// DelayMS.
        /// </summary>
        [DisplayName("DelayAfter")]
        InArgument<int> DelayMS { get; set; }

        bool SendWindowMessages { get; set; }
    }

    public interface IContainerActivity
    {
        ActivityAction<object> Body { get; set; }
    }
}
