using UiPath.Excel.Localization;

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
