using UiPath.Excel.Localization;

namespace UiPath.Excel;

/// <summary>
/// None is the default value 0.
/// </summary>
public enum ExcelFileConflictResolution
{
    [LocalizedDisplayName(nameof(Excel.Resources.ExcelFileConflictResolution_None))] None,
    [LocalizedDisplayName(nameof(Excel.Resources.ExcelFileConflictResolution_CloseWithoutSaving))] CloseWithoutSaving,
    [LocalizedDisplayName(nameof(Excel.Resources.ExcelFileConflictResolution_PromptUser))] PromptUser,
    [LocalizedDisplayName(nameof(Excel.Resources.ExcelFileConflictResolution_ThrowException))] ThrowException
}
