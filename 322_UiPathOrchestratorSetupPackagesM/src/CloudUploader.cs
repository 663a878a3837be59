/*
 * Writes each migrated package to a remote IIS site through Web Deploy, at a path shaped like the
 * storage layout the package will have. UploadAsync builds the bucket, content prefix and key from
 * the legacy package. WebDeploy joins them with the configured relative root and the site name
 * into a target path and syncs the content found at the item's path there. All the work runs
 * synchronously before a completed task is returned.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Web.Deployment;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    public sealed class CloudUploader : IMigrationUploader
    {
        public class Options
        {
            public Options(string address, string site, string username, string password, string rootPath)
            {
                Address     = address;
                Site        = site;
                Username    = username;
                Password    = password;
                RootPath    = rootPath;
            }

            public string Address { get; }
            public string Site    { get; }
            public string Username{ get; }
            public string Password{ get; }
            public string RootPath { get; }
        }

        private readonly Options _options;

        public CloudUploader(Options options)
        {
            _options = options;
        }

        public Task UploadAsync(MigrationItem item, LegacyPackage package, Stream source, CancellationToken token)
        {
            // For tenant key T, feed Processes, identifier Pkg and version 1.0.0 this yields
            // bucket "Orchestrator-T", prefix levels Processes and Pkg, and key "Pkg.1.0.0.nupkg".
            var location = new StorageLocation
            {
                Bucket          = new StorageBucket             { Name = $"Orchestrator-{package.TenantKey}" },
                ContentPrefix   = new StorageContentPrefix      { Levels = { package.FeedName, package.Identifier } },
                Key             = $"{package.Identifier}.{package.NormalizedVersion}.nupkg"
            };

            try
            {
                WebDeploy(item.Path, _options.RootPath, location);
            }
            catch (Exception e)
            {
                // The target location is attached to the exception, and the bare throw keeps the
                // original stack trace.
                e.Data["Location"] = location.ToString();

                throw;
            }

            return Task.CompletedTask;
        }

        private void WebDeploy(string sourcePath, string rootPath, StorageLocation location)
        {
            var extendedPath    = $"{location.Bucket.Name}/{string.Join("/", location.ContentPrefix.Levels)}/{location.Key}";

            // Only relative roots are accepted; anything not beginning with a dot is rejected
            // before any connection is made.
            if (!rootPath.StartsWith(".", StringComparison.InvariantCulture))
                throw new NotSupportedException("Absolute paths are not supported.");

            // normalize separators and strip the leading relative prefix
            rootPath    = rootPath.Replace('\\', '/');
            // TrimStart strips every leading dot and slash, so ".\Storage" becomes "Storage", and
            // the target becomes "{Site}/Storage/Orchestrator-T/Processes/Pkg/Pkg.1.0.0.nupkg".
            rootPath    = rootPath.TrimStart('.', '/');

            var targetPath      = $"{_options.Site}/{rootPath}/{extendedPath}";

            // DoNotDelete stops the sync from removing content at the destination that the source
            // does not have.
            var syncOptions  = new DeploymentSyncOptions { DoNotDelete = true };
            var sourceOptions = new DeploymentBaseOptions();
            var destOptions   = new DeploymentBaseOptions
                                { ComputerName = $"https://{_options.Address}/msdeploy.axd?site={_options.Site}", UserName = _options.Username, Password = _options.Password, AuthenticationType = "basic" };

            using (var source = DeploymentManager.CreateObject(DeploymentWellKnownProvider.ContentPath, sourcePath, sourceOptions))
                source.SyncTo(DeploymentWellKnownProvider.ContentPath, targetPath, destOptions, syncOptions);
        }
    }
}
