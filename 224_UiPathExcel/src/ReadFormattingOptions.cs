using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    public enum ReadFormattingOptions
    {
        [LocalizedDisplayName(nameof(Resources.ReadFormattingOptions_Default))]
        Default = 0,

        [LocalizedDisplayName(nameof(Resources.ReadFormattingOptions_RawValue))]
        RawValue = 1,

        [LocalizedDisplayName(nameof(Resources.ReadFormattingOptions_DisplayValue))]
        DisplayValue = 2,
        /// <summary>
        /// The display text, except that a number shown in exponential notation is read as the number.
        /// </summary>
        DisplayValueOnFix = 3,
    }

    /// <summary>
    /// Kept outside the public enum and numbered at 100 so it can never collide with a
    /// user-selectable value.
    /// </summary>
    public enum InternalReadFormattingOptions
    {
        SemanticDisplayValue = 100,
    }
}
