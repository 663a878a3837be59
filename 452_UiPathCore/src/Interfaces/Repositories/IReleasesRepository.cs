/*
 * Release repository, transient in dependency injection, that adds removal of inactive versions
 * for a package id and version.
 */
using Abp.Dependency;
using System.Threading.Tasks;
using UiPath.Core.Model;
using UiPath.Core.Services;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IReleasesRepository : IUiPathRepository<UiRelease>, ITransientDependency
    {
        Task RemoveInactiveVersions(string packageId, string packVersion);
    }
}
