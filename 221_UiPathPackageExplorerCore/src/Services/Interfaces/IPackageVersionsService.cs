using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.PackageExplorer.Core.Models.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>The versions of a package that the feeds offer.</summary>
    public interface IPackageVersionsService
    {
        /// <summary>
        /// The versions of the package that suit the framework (prereleases when asked), from the feed the
        /// parameters name, or from every feed when they name none; each version once.
        /// </summary>
        Task<IEnumerable<IPackageInfo>> SearchVersionsAsync(ISearchVersionsInfo searchParams, CancellationToken ct);
    }
}
