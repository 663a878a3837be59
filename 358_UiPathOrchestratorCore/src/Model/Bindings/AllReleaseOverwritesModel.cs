/*
 * Groups a release's resource overwrites with per-user overwrite versions and the package
 * bindings. Each property can be set only during initialization.
 */
using System.Collections.Generic;
using UiPath.Orchestrator.Packages.Bindings;

namespace UiPath.Orchestrator.Core.Model.Bindings
{
    public sealed class AllReleaseOverwritesModel
    {
        public UiResourceOverwriteVersion ReleaseOverwrites { get; init; }
        public List<UiResourceOverwriteVersion> UserOverwrites { get; init; }
        public List<PackageResource> Bindings { get; init; }
    }
}
