using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    /// <summary>
    /// A tenant whose packages are migrated; tenant 0 stands for the host (tenant-independent libraries).
    /// </summary>
    public class Tenant
    {
        public Tenant(int id, string name, string key)
        {
            Id   = id;
            Name = name;
            Key  = key;
        }

        public int    Id   { get; }
        public string Name { get; }
        public string Key  { get; }
    }

    /// <summary>
    /// One legacy package found by a fetcher.
    /// </summary>
    public abstract class MigrationItem
    {
        protected MigrationItem(Tenant tenant, string feedName)
        {
            Tenant   = tenant;
            FeedName = feedName;
        }

        public Tenant Tenant   { get; }
        public string FeedName { get; }

        public abstract string   Name    { get; }
        public abstract string   Path    { get; }
        public abstract DateTime Created { get; }
        public abstract long     Size    { get; }

        public abstract Task<Stream> GetStreamAsync(CancellationToken token);
    }

    /// <summary>
    /// Identity of a legacy package, read from its .nuspec.
    /// </summary>
    public class LegacyPackage
    {
        public string TenantKey         { get; set; }
        public string FeedName          { get; set; }
        public string Identifier        { get; set; }
        public string NormalizedVersion { get; set; }
    }

    public interface IMigrationFetcher
    {
        Task<IReadOnlyCollection<MigrationItem>> FetchAsync(Tenant tenant, string feedName, DateTimeOffset timestamp, CancellationToken token);
    }

    public interface IMigrationUploader
    {
        Task UploadAsync(MigrationItem item, LegacyPackage package, Stream source, CancellationToken token);
    }

    public interface IMigrationOutput
    {
        void WriteInfo(string message);
        void WriteWarning(string message);
        void WriteError(string message, Exception ex = null);
    }
}
