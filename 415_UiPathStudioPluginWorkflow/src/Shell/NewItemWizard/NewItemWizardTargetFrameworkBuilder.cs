/*
 * Builds the list of target-framework choices the new-item wizard shows, turning each supported
 * framework found in the input into a view model with a localized name and description. The
 * entries always come out in the order Windows, Portable, Legacy, whatever order the input has.
 * Framework values other than these three are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Shell.NewItemWizard
{
    public static class NewItemWizardTargetFrameworkBuilder
    {
        public static IList<NewItemWizardTargetFrameworkViewModel> GetTargetFrameworks(IReadOnlyCollection<TargetFramework> frameworks)
        {
            var result = new List<NewItemWizardTargetFrameworkViewModel>();

            // The frameworks argument must not be null, because Count is read first. An empty
            // input returns the same empty list the checks below would produce anyway.
            if (frameworks.Count == 0)
            {
                return result;
            }

            // Each check uses Contains, so a framework listed twice in the input still yields only
            // one entry. For example, an input of Legacy and Windows yields Windows first, then
            // Legacy.
            if (frameworks.Contains(TargetFramework.Windows))
            {
                result.Add(
                    new NewItemWizardTargetFrameworkViewModel
                    {
                        DisplayName = LocalizationResources.strings.NewItemWizardWindow_TargetFramework_Windows,
                        Description = LocalizationResources.strings.NewItemWizardWindow_TargetFramework_Windows_Description,
                        Value = TargetFramework.Windows
                    });
            }

            if (frameworks.Contains(TargetFramework.Portable))
            {
                result.Add(
                    new NewItemWizardTargetFrameworkViewModel
                    {
                        DisplayName = LocalizationResources.strings.NewItemWizardWindow_TargetFramework_Portable,
                        Description = LocalizationResources.strings.NewItemWizardWindow_TargetFramework_Portable_Description,
                        Value = TargetFramework.Portable
                    });
            }

            if (frameworks.Contains(TargetFramework.Legacy))
            {
                result.Add(
                    new NewItemWizardTargetFrameworkViewModel
                    {
                        DisplayName = LocalizationResources.strings.NewItemWizardWindow_TargetFramework_Legacy,
                        Description = LocalizationResources.strings.NewItemWizardWindow_TargetFramework_Legacy_Description,
                        Value = TargetFramework.Legacy
                    });
            }

            return result;
        }
    }
}
