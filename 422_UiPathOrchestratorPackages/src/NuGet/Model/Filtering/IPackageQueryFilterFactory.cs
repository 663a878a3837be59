using System;
using System.Linq;

namespace UiPath.Orchestrator.Packages.NuGet.Model.Filtering
{
    public interface IPackageQueryFilterFactory
    {
        /// <summary>
        /// Turns a query written over <typeparamref name="T"/> (and its count query) into a filter
        /// over a feed's packages.
        /// </summary>
        PackageQueryFilter Create<T>(Func<IQueryable, IQueryable> queryTransform, Func<IQueryable, IQueryable> countTransform = null);
    }
}
