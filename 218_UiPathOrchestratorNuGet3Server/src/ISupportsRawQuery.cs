/*
 * Declares untyped queryable access keyed by a prerelease flag or a package id.
 */
using System.Linq;

namespace UiPath.Orchestrator.NuGet3.Server
{
    public interface ISupportsRawQuery
    {
        IQueryable GetRawQuery(bool includePrerelease);

        IQueryable GetRawQuery(string packageId);
    }
}
