/*
 * Holds a search result: package definitions grouped in a lookup by string key, plus a separately
 * supplied total hit count.
 */
using System.Linq;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.NuGet3.Server.Stores
{
    public sealed class PackageSearchResult
    {
        public PackageSearchResult(ILookup<string, UiPackageDefinition> packages, int totalHits)
        {
            Packages = packages;
            TotalCount = totalHits;
        }

        public int TotalCount { get; }

        public ILookup<string, UiPackageDefinition> Packages { get; }
    }
}
