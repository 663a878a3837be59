/*
 * Names the three find-and-replace modes. Each display name comes from a resource key referenced
 * through nameof, so renaming that resource breaks the build.
 */
using UiPath.Excel.Localization;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    public enum FindReplaceOptions
    {
        [LocalizedDisplayName(nameof(Resources.FindReplaceOptions_Find))]
        Find,
        [LocalizedDisplayName(nameof(Resources.FindReplaceOptions_Replace))]
        Replace,
        [LocalizedDisplayName(nameof(Resources.FindReplaceOptions_ReplaceAll))]
        ReplaceAll
    }
}
