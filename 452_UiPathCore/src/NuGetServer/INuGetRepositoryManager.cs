/*
 * Manages the current NuGet package repository: adds packages from streams, deletes by id and
 * version, and resolves feed URLs from a default.
 */
using System.IO;
using System.Threading.Tasks;
using NuGet;

namespace UiPath.Core.NuGetServer
{
    public interface INuGetRepositoryManager
    {
        IPackageRepository GetCurrentRepository();

        void DeletePackage(string packageId, string packageVersion);

        void AddPackage(Stream packageStream);

        Task<string> GetPackagesFeedUrlAsync(string defaultUrl);

        string GetActivitiesFeedUrl(string defaultUrl);
    }
}
