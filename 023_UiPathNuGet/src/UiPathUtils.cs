using System.Collections.Generic;
using System.Linq;
using NuGet.Configuration;

namespace UiPath.NuGet
{
    /// <summary>
    /// The package sources of the NuGet settings in use.
    /// </summary>
    public static class UiPathUtils
    {
        /// <summary>
        /// The sources of the user's and the machine-wide NuGet configuration files, enabled or not.
        /// </summary>
        public static IEnumerable<PackageSource> GetConfiguredSources() =>
            new PackageSourceProvider(Utils.DefaultSettings()).LoadPackageSources().ToList();
    }
}
