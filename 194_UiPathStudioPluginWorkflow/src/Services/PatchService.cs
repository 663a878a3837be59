using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// Runs each patch's static method before or after the framework method it patches, through
    /// runtime method patching; RemovePatches takes back every patch this service applied.
    /// </summary>
    internal class PatchService : IPatchService
    {
        private const string HarmonyId = "UiPath.Studio.Plugin.Workflow.Patches";
        private readonly IFrameworkPatchProvider _patchProvider;
        private readonly ProfileProxy _profileProxy;
        private readonly Harmony _harmony = new Harmony(HarmonyId);
        private readonly List<IFrameworkPatch> _applied = new List<IFrameworkPatch>();

        public PatchService(IFrameworkPatchProvider patchProvider, ProfileProxy profileProxy)
        {
            _patchProvider = patchProvider;
            _profileProxy = profileProxy;
        }

        public void ApplyPatches()
        {
            foreach (var patch in _patchProvider.GetPatches(_profileProxy.GetProfile()))
            {
                if (patch.MethodToPatch == null || patch.Patch == null || _applied.Any(p => p.Id == patch.Id))
                {
                    continue;
                }

                var method = new HarmonyMethod(patch.Patch);
                if (patch.Position == PatchPosition.Before)
                {
                    _harmony.Patch(patch.MethodToPatch, prefix: method);
                }
                else
                {
                    _harmony.Patch(patch.MethodToPatch, postfix: method);
                }

                _applied.Add(patch);
            }
        }

        public void RemovePatches()
        {
            foreach (var patch in _applied)
            {
                _harmony.Unpatch(patch.MethodToPatch, patch.Patch);
            }

            _applied.Clear();
        }
    }
}
