/*
 * Adds fluent setup steps that plug the cloud fetcher and the cloud uploader into a
 * MigrationProcess. Options are built once per call. The registered factories create a new fetcher
 * or uploader each time they run, and every fetcher shares the HttpClient given here.
 */
using System.Net.Http;
using UiPath.Storage.FileSystem;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    public static class ConsoleMigrationExtensions
    {
        public static MigrationProcess FromCloudSource(this MigrationProcess process, HttpClient httpClient, string librariesAddress, string processesAddress, string username, string password)
        {
            var options = new CloudFetcher.Options(librariesAddress, processesAddress, username, password);

            return process.WithFetcher(() => new CloudFetcher(options, httpClient));
        }

        public static MigrationProcess ToCloudDestination(this MigrationProcess process, string address, string site, string username, string password, string storageLocation)
        {
            // Only the RootPath of the parsed storage connection string is used, and CloudUploader
            // accepts it only if it is relative, starting with a dot.
            var storageClientConfiguration  = FileSystemStorageClientOptions.Parse(storageLocation);
            var rootPath                    = storageClientConfiguration.RootPath;
            var options                     = new CloudUploader.Options(address, site, username, password, rootPath);

            return process.WithUploader(() => new CloudUploader(options));
        }
    }
}
