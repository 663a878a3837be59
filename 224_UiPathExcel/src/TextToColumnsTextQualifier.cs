/*
 * None is -4142 and the others are 1 and 2, so the zero default value matches no member.
 */
using UiPath.Excel.Localization;

namespace UiPath.Excel
{
    public enum TextToColumnsTextQualifier
    {
        [LocalizedDisplayName("None")]
        None = -4142,
        [LocalizedDisplayName("DoubleQuote")]
        DoubleQuote = 1,
        [LocalizedDisplayName("SingleQuote")]
        SingleQuote = 2
    }
}
