using System.Collections.Generic;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Core.CommonServices.Packaging
{
    /// <summary>
    /// A conflict that an install of a package operation met (see UiPath.NuGet.InstallConflict): the package that causes
    /// it, the packages it affects, and its kind.
    /// </summary>
    public class PackageConflict
    {
        public ProjectPackage CausingPackage { get; set; }

        public IEnumerable<ProjectPackage> AffectedPackages { get; set; }

        public bool IsCycle { get; set; }

        public bool IsConflict { get; set; }

        public bool IsDowngrade { get; set; }
    }
}
