/*
 * String constants for activity filters, categories and a metadata key.
 */
namespace UiPath.Excel.Activities;

public static class Constants
{
    public const string BusinessFilter = "Business";
    public const string DevelopmentFilter = "Development";
    public const string ModernFilter = "Modern";
    public const string ClassicFilter = "Classic";
    /// <summary>
    /// These two reuse the filter constants, so a category and its filter always hold the same
    /// text.
    /// </summary>
    public const string BusinessCategory = BusinessFilter;
    public const string ModernCategory = ModernFilter;
    /// <summary>
    /// Holds the same text as SharedMetadataInfoKeys.IsAutoFillTarget.
    /// </summary>
    public const string IsAutoFillTarget = "IsAutoFillTarget";
}
