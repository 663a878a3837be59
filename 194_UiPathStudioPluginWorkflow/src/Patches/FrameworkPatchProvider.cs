/*
 * Supplies the framework patches to apply for a profile: both paste patches always, and
 * WorkflowItemPresenterPatch only when the profile key is "Business".
 */
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Patches
{
    internal class FrameworkPatchProvider : IFrameworkPatchProvider
    {
        public IEnumerable<IFrameworkPatch> GetPatches(IProfile profile)
        {
            yield return new DesignerViewPasteExecuteFromTextPatch();
            yield return new DesignerViewPasteCanExecuteFromTextPatch();
            if (profile.ProfileKey == "Business")
                yield return new WorkflowItemPresenterPatch();
        }
    }
}
