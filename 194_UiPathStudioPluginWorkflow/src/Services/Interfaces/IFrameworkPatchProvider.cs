using System.Collections.Generic;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IFrameworkPatchProvider
{
    IEnumerable<IFrameworkPatch> GetPatches(IProfile profile);
}
