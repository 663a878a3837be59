/*
 * Database operations, each keyed by a connection string: turning full-text search on or off and
 * checking for support, updating to an optional version for an optional tenant, rolling back to a
 * version, reading the last migration, and setting a storage bucket.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManager.Provisioner.Cli.Services.Interfaces;

public interface IDatabaseService
{
    void EnableFullTextSearch(string connectionString);
    void DisableFullTextSearch(string connectionString);
    Task<bool> HasSupportForFullTextSearchAsync(string connectionString);

    void Update(string connectionString, Guid? tenantId, long? version);

    void Rollback(string connectionString, long version);

    long GetLastMigration(string connectionString);

    void UpdateStorageLocation(string connectionString, string bucket, bool forceApply);
}
