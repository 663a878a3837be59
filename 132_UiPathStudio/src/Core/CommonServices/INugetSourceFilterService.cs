/*
 * Declares the contract for narrowing a set of NuGet package sources to those considered
 * available.
 */
using System.Collections.Generic;
using NuGet.Configuration;

namespace UiPath.Studio.Core.CommonServices
{
    public interface INugetSourceFilterService
    {
        IEnumerable<PackageSource> FilterAvailableSources(IEnumerable<PackageSource> sources);
    }
}
