/*
 * Applies FluentMigrator migrations to a SQL Server database and rewrites the storage locations
 * stored in its attachment rows. Update, Rollback, EnableFullTextSearch and DisableFullTextSearch
 * all reach MigrateUp or MigrateDown, and each of those builds a new service provider through
 * CreateServices, filtered by a tag set. UpdateStorageLocation first looks in VersionInfo for a
 * marker row naming the destination bucket. It then reads the Attachments and AssertionAttachments
 * tables and builds one UPDATE for each row that needs a change. It runs those in batches of 100
 * inside one transaction per table and inserts the marker row before committing, so a later run
 * for the same bucket is skipped unless forced.
 */
using System.Collections.Generic;
using System.Data;
using System.IO.Abstractions;
using System.Text;
using FluentMigrator.Runner;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using UiPath.Storage.Client;
using UiPath.TestManagementHub.Attachment.Domain;
using UiPath.TestManagementHub.Attachment.Extensions;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManager.Provisioner.Cli.Services
{
    public class DatabaseService : Interfaces.IDatabaseService
    {
        private readonly IDatabaseUtils _databaseUtils;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Timeout passed to EnsureDatabase in MigrateUp, HasSupportForFullTextSearchAsync and
        /// UpdateStorageLocation.
        /// </summary>
        private const int CreateDbCommandTimeoutInSec = 300;
        private const long Version = 202208181944L;

        /// <summary>
        /// Tags used by Update and Rollback. CreateServices also falls back to them when no tags
        /// are given, as in GetLastMigration.
        /// </summary>
        private readonly string[] DefaultTags = new[]
        {
            "V1",
            "Production"
        };

        /// <summary>
        /// Tag set that narrows a run to the full-text-search migrations alone.
        /// </summary>
        private readonly string[] SqlFullTextSearchTags = new[]
        {
            "Feature_SqlServerFullTextSearch"
        };
        /// <summary>
        /// Format for the VersionInfo marker description. For example, version 20000000100 and
        /// bucket "archive" give "Migration_20000000100_Storage_Migration_archive", which is the
        /// text IsMigrationAlreadyDone searches for.
        /// </summary>
        private string migrationName = "Migration_{0}_" + StorageMigrationText + "_{1}";
        private const string StorageMigrationText = "Storage_Migration";
        private const string StorageRootFolder = "UiPathTestManager";

        public DatabaseService(IDatabaseUtils databaseUtils,
            IFileSystem fileSystem)
        {
            _databaseUtils = databaseUtils;
            _fileSystem = fileSystem;
        }

        public void EnableFullTextSearch(string connectionString)
        {
            try
            {
                // Null tenant and null version apply every pending full-text-search migration. A
                // FullTextSearchNotInstalledException is turned into an ErrorCodeException with a
                // feature error code.
                MigrateUp(connectionString, null, null, SqlFullTextSearchTags );
            } 
            catch (FullTextSearchNotInstalledException e)
            {
                throw new ErrorCodeException(ErrorCodes.FEATURE_SQL_FULL_TEXT_SEARCH_NOT_INSTALLED, e);
            }
        }

        public void DisableFullTextSearch(string connectionString)
        {
            // Rolls the full-text-search-tagged migrations back down to version 1.
            MigrateDown(connectionString, 1, SqlFullTextSearchTags);
        }

        public async Task<bool> HasSupportForFullTextSearchAsync(string connectionString)
        {
            // https://stackoverflow.com/questions/4941178/how-to-check-if-full-text-search-is-installed-on-the-current-sql-server-instanc
            string query = "SELECT FULLTEXTSERVICEPROPERTY('IsFulltextInstalled')";

            // EnsureDatabase runs before the connection opens, as it does in MigrateUp and
            // UpdateStorageLocation.
            _databaseUtils.EnsureDatabase(connectionString, CreateDbCommandTimeoutInSec);
            await using SqlConnection conn = new(connectionString);
            conn.Open();
            await using SqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = query;
            // FULLTEXTSERVICEPROPERTY returns 1 when full-text search is installed and 0 when it
            // is not, and Convert.ToBoolean maps those values to true and false.
            return Convert.ToBoolean(await cmd.ExecuteScalarAsync());
        }

        public void UpdateStorageLocation(string connectionString, string destinationBucket, bool forceApply = false)
        {
            _databaseUtils.EnsureDatabase(connectionString, CreateDbCommandTimeoutInSec);
            using var connection = _databaseUtils.CreateSqlConnection(connectionString,120);
            connection.Open();

            // forceApply skips the marker check, so locations are rewritten again even if a marker
            // row exists for this bucket.
            if (!forceApply && IsMigrationAlreadyDone(destinationBucket, connection))
            {
                Console.WriteLine("Migration already done for this bucket. Skipping updating Location db column.");
                return;
            }

            // Each table runs in its own transaction and writes its own marker row. If
            // AssertionAttachments fails after Attachments has committed, the first table's marker
            // makes later runs skip unless forceApply is set.
            UpdateAttachments(destinationBucket, connection, "tmatt", "Attachments");
            UpdateAttachments(destinationBucket, connection, "tmatt", "AssertionAttachments");
        }

        public void Update(string connectionString, Guid? tenantGuid, long? version)
        {
            MigrateUp(connectionString, tenantGuid, version, DefaultTags);
        }

        public long GetLastMigration(string connectionString)
        {
            IServiceProvider serviceProvider = CreateServices(connectionString);
            using IServiceScope scope = serviceProvider.CreateScope();
            // Uses the default tags, since no tags are passed to CreateServices. Latest() gives
            // the highest version recorded as applied.
            var migrationVersion = scope.ServiceProvider.GetRequiredService<IVersionLoader>();
            return migrationVersion.VersionInfo.Latest();
        }

        public void Rollback(string connectionString, long version)
        {
            MigrateDown(connectionString, version, DefaultTags);
        }

        public void UpdateAttachments(string destinationBucket, IDbConnection conn, string schema, string tableName)
        {
            var dataTable = new DataTable();
            using var command = conn.CreateCommand();
            // Rows whose Location is NULL, empty or '{}' are never read, so they are never
            // rewritten. Schema and table names are placed directly into the SQL text.
            command.CommandText = $"SELECT [Id], [Location] FROM [{schema}].[{tableName}] WITH(NOLOCK)" +
                                  " WHERE [Location] IS NOT NULL AND [Location] NOT IN ('', '{}')";
            // Every matching row is loaded into memory before any update is built.
            dataTable.Load(command.ExecuteReader(), LoadOption.OverwriteChanges);

            if (dataTable is {Rows.Count: > 0})
            {
                var queries = GenerateQueries(dataTable, destinationBucket, schema, tableName);
                Console.WriteLine($"Total records to be updated in {tableName} table: {queries.Count}");
                ExecuteGeneratedQueriesOnAttachments(queries, conn, destinationBucket);
                Console.WriteLine($"Operation performed successfully");
            }
            else
            {
                // When no rows are found, no transaction or marker row is created, so the marker
                // check will not skip a later run.
                Console.WriteLine($"No records found to migrate in " + tableName + " table. Skipping the entire process");
            }
        }

        /// <summary>
        /// Builds one UPDATE statement per row whose location needs to move. Rows that are already
        /// at the destination add nothing, so the list can be shorter than the table. Single quotes
        /// in the JSON and the Id are doubled because both are embedded as SQL literals.
        /// </summary>
        public List<string> GenerateQueries(DataTable dataTable, string destinationBucket, string schema, string tableName)
        {
            List<string> queryList = new();
            StringBuilder queryStatement = new StringBuilder();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                string? locationStringToEscape = dataRow["Location"]?.ToString()?.Replace("'", "''");
                string? attachmentId = dataRow["Id"]?.ToString()?.Replace("'", "''");
                TMStorageLocation? attachmentLocation = JsonConvert.DeserializeObject<TMStorageLocation>(dataRow["Location"]?.ToString(), StorageLocationExtensions.SerializationSettings);

                if (attachmentLocation != null && ShouldMigrateToNewLocation(attachmentLocation, destinationBucket))
                {
                    // Levels[0] is read both here and in ShouldMigrateToNewLocation, so an empty
                    // Levels list throws.
                    if (attachmentLocation.ContentPrefix.Levels[0] != StorageRootFolder) // UiPathTestManager is not in the content prefix
                    {
                        // Example: bucket "old" with levels [proj, file], moving to "new", becomes
                        // levels [UiPathTestManager, old, proj, file] in bucket "new". The old
                        // bucket name is kept as the second level. When the root folder is already
                        // first, only the bucket changes.
                        attachmentLocation.ContentPrefix.Levels.Insert(0, StorageRootFolder);
                        attachmentLocation.ContentPrefix.Levels.Insert(1, attachmentLocation.Bucket.Name);
                    }
                    attachmentLocation.Bucket = new StorageBucket() { Name = destinationBucket };
                    string json = JsonConvert.SerializeObject(attachmentLocation, StorageLocationExtensions.SerializationSettings).Replace("'", "''");
                    queryStatement.AppendLine($@"UPDATE [{schema}].[{tableName}]
                                                SET [Location] = '{json}'
                                                WHERE [Id] = '{attachmentId}'");
                    // The builder is cleared after each row, so each list entry holds exactly one
                    // statement.
                    queryList.Add(queryStatement.ToString());
                    queryStatement.Clear();
                }
            }
            return queryList;
        }

        private void MigrateUp(string connectionString, Guid? tenantGuid, long? version, string[] tags)
        {
            Console.WriteLine($"Running migrations for tags[{string.Join(",", tags)}]");
            _databaseUtils.EnsureDatabase(connectionString, CreateDbCommandTimeoutInSec);
            IServiceProvider serviceProvider = CreateServices(connectionString, tenantGuid, tags);
            using var scope = serviceProvider.CreateScope();
            var runner = scope.ServiceProvider.GetRequiredService<IMigrationRunner>();

            // A null version asks whether any migration is pending. A value limits the check and
            // the run to migrations up to that version.
            if (runner.HasMigrationsToApplyUp(version))
            {
                Console.WriteLine("Migrations available to apply.");
                if (version != null)
                {
                    runner.MigrateUp(version.Value);
                }
                else
                {
                    runner.MigrateUp();
                }
            }
            else
            {
                Console.WriteLine("No migrations found. The database is up to date.");
            }
        }

        /// <summary>
        /// Unlike MigrateUp, this does not call EnsureDatabase first. Only migrations matching the
        /// given tags are rolled back to the version.
        /// </summary>
        private void MigrateDown(string connectionString, long version, string[] tags)
        {
            var serviceProvider = CreateServices(connectionString, null, tags);

            using var scope = serviceProvider.CreateScope();
            var runner = scope.ServiceProvider.GetRequiredService<IMigrationRunner>();

            if (runner.HasMigrationsToApplyDown(version))
            {
                Console.WriteLine("Migrations available to rollback.");
                runner.MigrateDown(version);
            }
            else
            {
                Console.WriteLine("No migrations found.");
            }
        }

        /// <summary>
        /// Loads the assemblies that hold migrations and registers FluentMigrator services scoped
        /// to the connection, tenant key and tags.
        /// </summary>
        private IServiceProvider CreateServices(string connectionString, Guid? tenantId = null, string[]? tags = null)
        {
            var projectWithMigrations = new List<string>(new[]
            {
                "UiPath.TestManagementHub.Attachment",
                "UiPath.TestManagementHub.ServiceNow.Connector",
                "UiPath.TestManagementHub.AzureDevOps.Connector",
                "UiPath.TestManagementHub.Jira.Connector",
                "UiPath.TestManagementHub.Operations",
                "UiPath.TestManagementHub.Orchestrator",
                "UiPath.TestManagementHub.Reporting",
                "UiPath.TestManagementHub.Search",
                "UiPath.TestManagementHub.TestManagement",
                "UiPath.TestManagementHub.UserManagement",
                "UiPath.TestManagementHub.XRay.Connector",
                "UiPath.TestManagementHub.Notification",
                "UiPath.TestManagementHub.WebApiCommon",
                "UiPath.TestManagementHub.WebHook.Connector",
                "UiPath.TestManagementHub.Redmine.Connector",
                "UiPath.TestManagementHub.Qtest.Connector",
                "UiPath.TestManagementHub.ProjectMigration",
                "UiPath.TestManagementHub.TenantDecommission",
                "UiPath.TestManagementHub.Sap.Connector",
                "UiPath.TestManagementHub.Heatmap",
                "UiPath.Platform.Rbac",
                "UiPath.TestManagementHub.AISolutions",
                "UiPath.TestManagementHub.TenantMigration"
            });

            // Assemblies already in the AppDomain are not loaded a second time. The rest are read
            // as bytes from the program's folder, where the build puts them.
            var currentLoadedAssemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            // remove the ones that are already loaded
            projectWithMigrations.RemoveAll(p => currentLoadedAssemblies.Any(a => a.GetName().Name == p));
            // Each assembly is read from "<name>.dll" in the program's base directory. A load
            // failure is only logged, so migrations from that assembly are simply left out of the
            // run.
            foreach (var projectWithMigration in projectWithMigrations)
            {
                try
                {
                    AppDomain.CurrentDomain.Load(_fileSystem.File.ReadAllBytes(_fileSystem.Path.Combine(AppContext.BaseDirectory, projectWithMigration + ".dll")));
                }
                catch (Exception e)
                {
                    Console.WriteLine($"Cannot load assembly: {projectWithMigration}, Message: {e.Message}");
                }
            }

            var serviceProvider = new ServiceCollection();

            var settings = new MigrationSettings
            {
                DefaultTenantKey = tenantId
            };

            // A null tags argument falls back to DefaultTags.
            var migrator = new Migrator(connectionString, tags ?? DefaultTags);
            migrator.AddMigrationServices(serviceProvider, settings);

            // The false argument turns off scope validation when the provider is built.
            return serviceProvider.BuildServiceProvider(false);
        }

        private void ExecuteGeneratedQueriesOnAttachments(List<string> queries, IDbConnection conn, string destinationBucket)
        {
            // Each batch joins up to 100 UPDATE statements into one command. For example, 250
            // statements run as three commands of 100, 100 and 50.
            var queryBatchSize = 100;
            StringBuilder queryBuilder = new StringBuilder();

            // With no queries, no transaction is opened and no marker row is written.
            if (queries.Count > 0)
            {
                using var transaction = conn.BeginTransaction();
                Console.WriteLine("Beginning the transaction to update the column");
                try
                {
                    foreach (var queryBatch in queries.Batch(queryBatchSize))
                    {
                        queryBatch.ForEach(query => { queryBuilder.AppendLine(query); });
                        UpdateAttachmentLocationColumn(conn, transaction, queryBuilder.ToString());
                        queryBuilder.Clear();
                    }

                    Console.WriteLine("Attachments table updated. Inserting record in migrations/VersionInfo table");
                    // The marker row is inserted inside the same transaction, so it exists only if
                    // every update committed.
                    UpdateVersionTableWithStorageMigrationInfo(conn, transaction, destinationBucket);
                    transaction.Commit();
                }
                catch (Exception)
                {
                    // On any failure, all batches and the marker are rolled back, and the
                    // exception is rethrown to the caller.
                    transaction.Rollback();
                    Console.WriteLine("Error occured while updating storage location. Rolling back whole transaction.");
                    throw;
                }
            }
        }

        private bool IsMigrationAlreadyDone(string destinationBucket, IDbConnection connection)
        {
            using var command = connection.CreateCommand();
            // Counts VersionInfo rows whose Description contains "Storage_Migration_" plus the
            // lowercased bucket name. The bucket name is passed as a parameter, not placed in the
            // SQL text.
            command.CommandText = "SELECT COUNT(*) FROM [dbo].[VersionInfo] WHERE [Description] LIKE '%' + @migrationPattern + '%'";
            command.CommandType = CommandType.Text;
            var patternParameter = command.CreateParameter();
            patternParameter.ParameterName = "@migrationPattern";
            patternParameter.Value = $"{StorageMigrationText}_{destinationBucket.ToLower()}";
            command.Parameters.Add(patternParameter);
            return Convert.ToInt32(command.ExecuteScalar()) > 0;
        }

        private bool ShouldMigrateToNewLocation(TMStorageLocation storageLocation, string destinationBucket)
        {
            // A location moves when its bucket differs from the destination, ignoring case, or
            // when its first level is not the root folder. For example, bucket "New" with
            // destination "new" and first level "UiPathTestManager" stays as it is.
            return 
                !storageLocation.Bucket.Name.Equals(destinationBucket, StringComparison.InvariantCultureIgnoreCase) 
                || 
                storageLocation.ContentPrefix.Levels[0] != StorageRootFolder;
        }

        private void UpdateAttachmentLocationColumn(IDbConnection connection, IDbTransaction transaction, string query)
        {
            using var command = connection.CreateCommand();
            command.CommandText = query;
            command.CommandType = CommandType.Text;
            command.Transaction = transaction;
            command.ExecuteNonQuery();
        }

        private void UpdateVersionTableWithStorageMigrationInfo(IDbConnection connection, IDbTransaction transaction, string destinationBucket)
        {
            // Adding 20000000000 to the current highest version keeps the marker row's version
            // above every existing one. On an empty table GetMaxVersion returns 0, so the marker
            // gets 20000000000.
            var maxVersion = GetMaxVersion(connection, transaction) + 20000000000;
            using var command = connection.CreateCommand();
            // VALUES is positional, so the three values must match the column order of
            // VersionInfo.
            command.CommandText = $"INSERT INTO [dbo].[VersionInfo] VALUES ({maxVersion}, GETDATE(), @description)";
            command.CommandType = CommandType.Text;
            command.Transaction = transaction;
            var descriptionParameter = command.CreateParameter();
            descriptionParameter.ParameterName = "@description";
            // The bucket name is written as given, while IsMigrationAlreadyDone searches with it
            // lowercased.
            descriptionParameter.Value = String.Format(migrationName, maxVersion, destinationBucket);
            command.Parameters.Add(descriptionParameter);
            command.ExecuteNonQuery();
        }

        private long GetMaxVersion(IDbConnection connection, IDbTransaction transaction)
        {
            using var command = connection.CreateCommand();
            command.CommandText = $"SELECT TOP(1) [Version] FROM [dbo].[VersionInfo] ORDER BY VERSION DESC";
            command.CommandType = CommandType.Text;
            command.Transaction = transaction;
            // Convert.ToInt64 turns a null scalar from an empty table into 0.
            return Convert.ToInt64(command.ExecuteScalar());
        }
    }
}
