/*
 * Chooses how a file conflict is settled: do nothing, close without saving, ask the user, or
 * throw; None is 0, the default.
 */
using UiPath.Excel.Localization;

namespace UiPath.Excel;

public enum ExcelFileConflictResolution
{
    [LocalizedDisplayName(nameof(Properties.Resources.ExcelFileConflictResolution_None))] None,
    [LocalizedDisplayName(nameof(Properties.Resources.ExcelFileConflictResolution_CloseWithoutSaving))] CloseWithoutSaving,
    [LocalizedDisplayName(nameof(Properties.Resources.ExcelFileConflictResolution_PromptUser))] PromptUser,
    [LocalizedDisplayName(nameof(Properties.Resources.ExcelFileConflictResolution_ThrowException))] ThrowException
}
