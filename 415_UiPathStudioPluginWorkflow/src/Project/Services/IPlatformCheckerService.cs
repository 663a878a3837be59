/*
 * Supplies the legacy-framework warning message, or null when it should not appear.
 */
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.Project.Services;

public interface IPlatformCheckerService
{
    InfoBarMessage? GetLegacyWarningInfoBarMessage();
}
