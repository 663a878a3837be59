/*
 * Two PDF quality levels with display names from resources; StandardQuality, with value 0, is the
 * default.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    public enum PdfSaveQuality
    {
        [LocalizedDisplayName(nameof(Resources.SaveQualityStandard))]
        StandardQuality,

        [LocalizedDisplayName(nameof(Resources.SaveQualityMinimum))]
        MinimumQuality
    }
}
