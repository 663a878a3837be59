using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using UiPath.DatabaseOperations.DataMigration;
using UiPath.DatabaseOperations.DataMigration.Exporter;
using UiPath.DatabaseOperations.DataMigration.Importer;
using UiPath.DatabaseOperations.DataMigration.Metadata;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.DatabaseOperations.DataMigration.Storage;
using UiPath.DatabaseOperations.DataMigration.Streaming;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using Xunit;

namespace Enterprise.Tests.P164
{
    /// <summary>
    /// Runs the generated T-SQL on SQLite: SQLite has LIMIT where SQL Server has TOP, the rest is kept.
    /// </summary>
    internal sealed class TopAsLimitExecutorFactory : ISqlExecutorFactory
    {
        public List<SqlQuery> Queries { get; } = new();

        public ISqlQueryExecutor CreateExecutor(string connectionString, IUnitOfWorkProvider unitOfWorkProvider) =>
            new Executor(new DefaultSqlExecutorFactory().CreateExecutor(connectionString, unitOfWorkProvider), Queries);

        private sealed class Executor : ISqlQueryExecutor
        {
            private readonly ISqlQueryExecutor _inner;
            private readonly List<SqlQuery> _queries;

            public Executor(ISqlQueryExecutor inner, List<SqlQuery> queries) => (_inner, _queries) = (inner, queries);

            private SqlQuery Sqlite(SqlQuery query)
            {
                _queries.Add(query);
                var match = Regex.Match(query.CommandText, @"^SELECT TOP\((\d+)\) (.*)$", RegexOptions.Singleline);
                if (!match.Success) return query;
                var rewritten = new SqlQuery($"SELECT {match.Groups[2].Value} LIMIT {match.Groups[1].Value}");
                rewritten.CommandParams.AddRange(query.CommandParams);
                return rewritten;
            }

            public Task<int> ExecuteNonQueryAsync(SqlQuery query, CancellationToken ct = default) => _inner.ExecuteNonQueryAsync(Sqlite(query), ct);
            public Task<object> ExecuteScalarAsync(SqlQuery query, CancellationToken ct = default) => _inner.ExecuteScalarAsync(Sqlite(query), ct);
            public Task<T?> ExecuteScalarAsync<T>(SqlQuery query, CancellationToken ct = default) where T : struct => _inner.ExecuteScalarAsync<T>(Sqlite(query), ct);
            public Task<List<TDecl>> LoadListAsync<T, TDecl>(SqlQuery query, CancellationToken ct = default) where T : class, TDecl, new() => _inner.LoadListAsync<T, TDecl>(Sqlite(query), ct);
            public Task<List<T>> LoadListAsync<T>(SqlQuery query, CancellationToken ct = default) where T : class, new() => _inner.LoadListAsync<T>(Sqlite(query), ct);
            public Task<List<T>> LoadListAsync<T>(SqlQuery query, Func<DbDataReader, T> func, CancellationToken ct = default) where T : class, new() => _inner.LoadListAsync(Sqlite(query), func, ct);
            public Task<T> LoadAsync<T>(SqlQuery query, CancellationToken ct = default) where T : class, new() => _inner.LoadAsync<T>(Sqlite(query), ct);
            public Task<T> LoadAsync<T>(SqlQuery query, Func<DbDataReader, T> func, CancellationToken ct = default) where T : class, new() => _inner.LoadAsync(Sqlite(query), func, ct);
            public Task<T> ExecuteReaderAsync<T>(SqlQuery query, Func<DbDataReader, CancellationToken, Task<T>> dataReaderAction, CommandBehavior commandBehavior = CommandBehavior.Default, CancellationToken ct = default) =>
                _inner.ExecuteReaderAsync(Sqlite(query), dataReaderAction, commandBehavior, ct);
            public Task<Dictionary<string, DbTypeInfo>> GetColumnTypesAsync(SqlQuery query, CancellationToken ct = default) => _inner.GetColumnTypesAsync(Sqlite(query), ct);
        }
    }

    public sealed class DataMigrationTests : IDisposable
    {
        private readonly string _connectionString = $"Data Source=p164-{Guid.NewGuid():N};Mode=Memory;Cache=Shared";
        private readonly SqliteConnection _keeper;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "p164-" + Guid.NewGuid().ToString("N"));
        private readonly UnitOfWorkProvider _provider = new(SqliteFactory.Instance, () => new DbTransactionStrategy(),
            new UnitOfWorkOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted });

        public DataMigrationTests()
        {
            _keeper = new SqliteConnection(_connectionString);
            _keeper.Open();
            using var command = _keeper.CreateCommand();
            command.CommandText = "CREATE TABLE Items(Id INTEGER PRIMARY KEY, Name TEXT NOT NULL, Data BLOB);" +
                "INSERT INTO Items VALUES (1, 'one', x'0102'), (2, 'skip', NULL), (3, 'three', NULL), (4, 'four', x'FF'), (5, 'five', NULL);";
            command.ExecuteNonQuery();
            Directory.CreateDirectory(Path.Combine(_root, "exports"));
        }

        public void Dispose()
        {
            _keeper.Dispose();
            Directory.Delete(_root, true);
        }

        private static ColumnDescription Column(string name, string dbType, Type clrType, bool key = false, int? maxLength = null) =>
            new() { Name = name, IsKey = key, IsNullable = !key, Type = new ColumnType { DbTypeName = dbType, ClrType = clrType, MaxLength = maxLength } };

        private static TableDescription Items(int dataLength = -1)
        {
            var table = new TableDescription { Schema = "main", Name = "Items" };
            table.Columns.AddRange(new[] { Column("Id", "int", typeof(int), key: true), Column("Name", "nvarchar", typeof(string), maxLength: 50), Column("Data", "varbinary", typeof(byte[]), maxLength: dataLength) });
            return table;
        }

        private StorageDatabaseExporterOptions Options() => new()
        {
            Version = "1.0", DatabaseConnectionString = _connectionString, StorageType = "FileSystem",
            StorageConnectionString = "RootPath=" + _root, ContainerName = "exports", BatchSize = 2,
        };

        private static string Md5(byte[] bytes) => ChecksumBuilder.ToChecksum(MD5.HashData(bytes));

        private async Task<(ExportMetadata Metadata, List<SqlQuery> Queries)> ExportAsync(string exportIdentifier)
        {
            var executors = new TopAsLimitExecutorFactory();
            var tables = new[] { QueryBuilder.ForTable(Items()).WhereColumn("Name", SimpleColumnFilters.NotEqualTo, "skip").Build() };
            var metadata = await new DatabaseExporterBuilder(Options(), _provider).UsingSqlExecutorFactory(executors).ExportDataAsync(exportIdentifier, tables);
            return (metadata, executors.Queries);
        }

        [Fact]
        public async Task Export_writes_the_filtered_rows_in_key_ordered_batches_with_checksums_and_a_summary_file()
        {
            var (metadata, queries) = await ExportAsync("exp1");

            var table = Assert.Single(metadata.ExportedData);
            Assert.Equal(("main", "Items", 4, 2), (table.Schema, table.TableName, table.EntitiesCount, table.ExportFiles.Count));
            var batches = new List<List<Dictionary<string, object>>>();
            foreach (var file in table.ExportFiles)
            {
                var bytes = File.ReadAllBytes(Path.Combine(_root, "exports", "exp1", file.Identifier));
                Assert.Equal(Md5(bytes), file.Checksum);
                batches.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<List<Dictionary<string, object>>>(Encoding.UTF8.GetString(bytes)));
            }
            Assert.Equal(new long[] { 1, 3, 4, 5 }, batches.SelectMany(b => b).Select(r => (long)r["Id"]));
            Assert.Equal(Convert.ToBase64String(new byte[] { 1, 2 }), batches[0][0]["Data"]);

            // The second batch starts after the first batch's last key; the filter's value and the key are parameters.
            var batchQueries = queries.Where(q => q.CommandText.StartsWith("SELECT TOP(2)")).ToList();
            Assert.Equal(3, batchQueries.Count);
            Assert.Equal("SELECT TOP(2) t.[Id], t.[Name], t.[Data] FROM [main].[Items] AS t  WHERE t.[Name] != @p0 AND (t.[Id] > @key0) ORDER BY t.[Id] ASC", batchQueries[1].CommandText);
            Assert.Equal(new object[] { "skip", 3 }, batchQueries[1].CommandParams.Cast<SqlQueryParam>().Select(p => p.Value));

            var reader = new DefaultStorageHandlerFactory().CreateReader("FileSystem", "RootPath=" + _root);
            var summaryLocation = DefaultValues.Location.GetDefaultDatabaseExportLocation("exports", "exp1");
            summaryLocation.Key = metadata.GenerateExportFilename();
            var summary = await reader.GetBlobDataAsync<ExportMetadata>(summaryLocation, CancellationToken.None);
            Assert.Equal(("exp1", "1.0", metadata.Checksum), (summary.Result.Identifier, summary.Result.Version, summary.Result.Checksum));
            Assert.Equal(table.ExportFiles.Select(f => f.Checksum), summary.Result.ExportedData.Single().ExportFiles.Select(f => f.Checksum));
        }

        [Fact]
        public async Task Export_refuses_a_blank_identifier_and_skips_tables_without_a_primary_key()
        {
            var builder = new DatabaseExporterBuilder(Options(), _provider).UsingSqlExecutorFactory(new TopAsLimitExecutorFactory());
            await Assert.ThrowsAsync<ArgumentException>(() => builder.ExportDataAsync(" ", Array.Empty<IFilteredTable>()));
            await Assert.ThrowsAsync<ArgumentNullException>(() => builder.ExportDataAsync("exp2", null));

            var noKey = Items();
            noKey.Columns[0].IsKey = false;
            var metadata = await builder.ExportDataAsync("exp2", new[] { QueryBuilder.ForTable(noKey).Build() });
            Assert.True(metadata.IsEmpty());
            Assert.False(Directory.Exists(Path.Combine(_root, "exports", "exp2")));
        }

        [Fact]
        public void Two_filters_on_one_referenced_table_use_its_one_join_and_the_columns_types()
        {
            var owners = new TableDescription { Schema = "main", Name = "Owners" };
            owners.Columns.AddRange(new[] { Column("Id", "int", typeof(int), key: true), Column("Region", "nvarchar", typeof(string), maxLength: 50) });
            var items = Items();
            items.Columns.Add(Column("OwnerId", "int", typeof(int)));
            items.Associations.Add(new AssociationDescription { Reference = owners, PkColumn = "Id", FkColumn = "OwnerId" });

            var count = QueryBuilder.ForTable(items)
                .WhereAssociationColumn("Owners", "Region", SimpleColumnFilters.NotEqualTo, "south")
                .WhereAssociationColumn("Owners", "Id", SimpleColumnFilters.GreaterThan, 1L)
                .Build().GenerateCountQuery();

            Assert.Equal("SELECT COUNT(*) FROM [main].[Items] AS t INNER JOIN [main].[Owners] AS s0 ON t.[OwnerId] = s0.[Id] WHERE s0.[Region] != @p0 AND s0.[Id] > @p1", count.CommandText);
            Assert.Equal(new object[] { "south", 1 }, count.CommandParams.Cast<SqlQueryParam>().Select(p => p.Value));
        }

        [Fact]
        public async Task Import_reads_the_export_summary_and_refuses_a_batch_whose_checksum_changed()
        {
            await ExportAsync("exp3");
            foreach (var batch in Directory.GetFiles(Path.Combine(_root, "exports", "exp3")).Where(f => !f.Contains("ExportMetadata")))
            {
                File.WriteAllText(batch, "[]");
            }
            var importer = new DatabaseImporterBuilder(new StorageDatabaseImporterConfiguration
            {
                DatabaseConnectionString = _connectionString, StorageType = "FileSystem", StorageConnectionString = "RootPath=" + _root, ContainerName = "exports",
            }, _provider, new NoImportProgress()).UsingSqlExecutorFactory(new TopAsLimitExecutorFactory());

            // The rows go through a temporary table made from the column definitions (SQLite has no MAX size) before the batch is checked.
            var error = await Assert.ThrowsAsync<InvalidOperationException>(() => importer.ImportDataAsync("exp3", new OrderedTables(new[] { Items(8000) }), Array.Empty<ImportMapping>(), CancellationToken.None));
            Assert.Equal("Invalid data. Checksum is different from the export data", error.Message);
        }

        private sealed class NoImportProgress : IImportResiliency
        {
            public Task<ImportMetadata> InitializeAsync(string exportIdentifier, CancellationToken cancellationToken = default) => Task.FromResult<ImportMetadata>(null);
            public Task InsertOrUpdateMappings(string exportIdentifier, IEnumerable<ImportMapping> initialMappings, CancellationToken cancellationToken = default) => Task.CompletedTask;
            public string GetMappingTableName(TableDescription table, string keyColumnName = null) => "[datamigration].[NumericMappings]";
            public string GetSelfReferencesTableName(TableDescription table) => "[datamigration].[SelfReferences]";
        }

        [Fact]
        public void Import_scripts_fill_their_templates_with_the_tables_columns_and_parameters()
        {
            var handlerType = typeof(DatabaseImporterBuilder).Assembly.GetType("UiPath.DatabaseOperations.DataMigration.DatabaseScripts.ImporterScriptsHandler");
            var handler = Activator.CreateInstance(handlerType, nonPublic: true);
            SqlQuery Script(string name, params object[] args) => ((Task<SqlQuery>)handlerType.GetMethod(name).Invoke(handler, args)).Result;

            var insert = Script("InsertIntoTargetWithMappingsSqlAsync", "exp", "[dbo].[Items]", new[] { "Name" }, "Id", "##Items_exp", "[datamigration].[NumericMappings]");
            Assert.Contains("MERGE INTO [dbo].[Items] AS target", insert.CommandText);
            Assert.Contains("INSERT ([Name]) VALUES (tmp.[Name])", insert.CommandText);
            Assert.Contains("OUTPUT @identifier, N'[dbo].[Items]', tmp.[Id], inserted.[Id] INTO [datamigration].[NumericMappings]", insert.CommandText);
            var check = Script("CheckReferencesSqlAsync", "exp", "ParentId", "##Items_exp", "[datamigration].[NumericMappings]", "[dbo].[Parents]");
            Assert.Contains("WHERE tmp.[ParentId] IS NOT NULL", check.CommandText);
            Assert.Equal(new object[] { "exp", "[dbo].[Parents]" }, check.CommandParams.Cast<SqlQueryParam>().Select(p => p.Value));
            var large = Script("GetLargeColumnsToReplaceSqlAsync", new[] { "Id" }, "Data", "##Items_exp", ExporterConstants.ExternalFilePrefix);
            Assert.Contains("SELECT [Id], [Data]\nFROM [##Items_exp]\nWHERE CAST([Data] AS VARCHAR(MAX)) LIKE '##EXTERNAL##%'", large.CommandText.Replace("\r", ""));
            foreach (var script in new[] {
                Script("UpdateReferencesSqlAsync", "exp", "ParentId", "##Items_exp", "[m]", "[dbo].[Parents]"),
                Script("SaveSelfReferencesSqlAsync", "exp", "[s]", "[dbo].[Items]", "Id", "ParentId", "##Items_exp"),
                Script("InsertIntoTargetSqlAsync", "exp", "[dbo].[Items]", new[] { "Id", "Name" }, "##Items_exp"),
                Script("UpdateSelfReferencesSqlAsync", "exp", "[dbo].[Items]", "[s]", "[m]", "ParentId") })
            {
                Assert.DoesNotMatch(@"\{\d\}", script.CommandText);
            }
        }

        [Fact]
        public void Import_batches_read_back_as_the_columns_types()
        {
            var table = Items();
            table.Columns.Add(Column("Key", "uniqueidentifier", typeof(Guid)));
            var key = Guid.NewGuid();
            var rows = new List<Dictionary<string, object>>
            {
                new() { ["Id"] = 7L, ["Name"] = "seven", ["Data"] = Convert.ToBase64String(new byte[] { 9, 8 }), ["Key"] = key.ToString() },
                new() { ["Id"] = 8L, ["Name"] = "eight", ["Data"] = ExporterConstants.ExternalFilePrefix + "abc", ["Key"] = null },
            };
            using var reader = new BatchDataReader(table, rows);

            Assert.True(reader.Read());
            Assert.Equal((7, key), (reader.GetInt32(0), reader.GetGuid(3)));
            Assert.Equal(new byte[] { 9, 8 }, (byte[])reader.GetValue(2));
            Assert.True(reader.Read());
            Assert.Equal(ExporterConstants.ExternalFilePrefix + "abc", DefaultValues.Encoding.GetString((byte[])reader.GetValue(2)));
            Assert.False(reader.Read());
            rows[0]["Id"] = "not a number";
            using var bad = new BatchDataReader(table, rows);
            bad.Read();
            Assert.Throws<InvalidCastException>(() => bad.GetValue(0));
        }

        [Fact]
        public void Tables_are_ordered_so_that_referenced_tables_come_first()
        {
            var parents = new TableDescription { Schema = "dbo", Name = "Parents" };
            parents.Columns.Add(Column("Id", "int", typeof(int), key: true));
            var children = new TableDescription { Schema = "dbo", Name = "Children" };
            children.Columns.Add(Column("Id", "int", typeof(int), key: true));
            children.Associations.Add(new AssociationDescription { Reference = parents, PkColumn = "Id", FkColumn = "ParentId" });

            Assert.Equal(new[] { "Parents", "Children" }, new OrderedTables(new[] { children, parents }).Select(t => t.Name));
        }

        [Fact]
        public async Task A_large_value_read_for_the_inline_check_is_handed_back_and_counted_once_in_the_checksum()
        {
            var text = new string('x', 40) + "é";
            using var stream = new TextDataStream(new StringReader(text));
            var head = new byte[10];
            Assert.Equal(10, await stream.ReadAsync(head, 0, 10));
            Assert.Throws<InvalidOperationException>(() => stream.Checksum);

            // The exporter hands the first bytes back before writing the value to its external file.
            typeof(BaseReadonlyStream).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(stream, new object[] { head });
            using var copy = new MemoryStream();
            await stream.CopyToAsync(copy);

            Assert.Equal(text, DefaultValues.Encoding.GetString(copy.ToArray()));
            Assert.Equal(Md5(DefaultValues.Encoding.GetBytes(text)), stream.Checksum);
        }
    }
}
