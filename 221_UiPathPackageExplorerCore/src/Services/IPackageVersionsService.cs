using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.PackageExplorer.Core.Models.Interfaces;

namespace UiPath.PackageExplorer.Core.Services
{
    /// <summary>
    /// The versions of one package that the feeds offer.
    /// </summary>
    public interface IPackageVersionsService
    {
        /// <summary>
        /// The versions of the package for its target framework, from the feed it names or, when it
        /// names none, from every feed (each version once).
        /// </summary>
        Task<IEnumerable<IPackageInfo>> SearchVersionsAsync(ISearchVersionsInfo searchParams, CancellationToken cancellationToken);
    }
}
