using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// Sort order with localized labels. Ascending is 0, so it is the default.
    /// </summary>
    public enum SortDirectionType
    {
        [LocalizedDisplayName(nameof(Resources.AscendingLabel))]
        Ascending,
        [LocalizedDisplayName(nameof(Resources.DescendingLabel))]
        Descending
    }
}
