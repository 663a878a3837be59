/*
 * Delimited is 1 and FixedWidth is 2, so the zero default value matches neither member.
 */
using UiPath.Excel.Localization;

namespace UiPath.Excel
{
    public enum TextToColumnsParsingType
    {
        [LocalizedDisplayName("Delimited")]
        Delimited = 1,
        [LocalizedDisplayName("FixedWidth")]
        FixedWidth = 2
    }
}
