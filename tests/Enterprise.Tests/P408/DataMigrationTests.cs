using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P164;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using UiPath.DatabaseOperations.DataMigration.QueryGenerator;
using ChecksumBuilder = UiPath.DatabaseOperations.DataMigration.Streaming.ChecksumBuilder;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DataMigration.DatabaseScripts;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Metadata;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter.Writers;
using UiPath.Platform.DatabaseOperations.DataMigration.Importer;
using Xunit;
using TableFilterBuilder = UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator.TableFilterBuilder;

namespace Enterprise.Tests.P408
{
    public sealed class DataMigrationTests : IDisposable
    {
        private readonly string _connectionString = $"Data Source=p408-{Guid.NewGuid():N};Mode=Memory;Cache=Shared";
        private readonly SqliteConnection _keeper;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "p408-" + Guid.NewGuid().ToString("N"));
        private readonly UnitOfWorkProvider _provider = new(SqliteFactory.Instance, () => new DbTransactionStrategy(),
            new UnitOfWorkOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted });

        public DataMigrationTests()
        {
            _keeper = new SqliteConnection(_connectionString);
            _keeper.Open();
            using var command = _keeper.CreateCommand();
            command.CommandText = "CREATE TABLE Owners(Id INTEGER PRIMARY KEY, Region TEXT NOT NULL);" +
                "CREATE TABLE Items(Id INTEGER PRIMARY KEY, Name TEXT NOT NULL, OwnerId INTEGER);" +
                "INSERT INTO Items VALUES (1, 'one', NULL), (2, 'skip', NULL), (3, 'three', NULL), (4, 'four', NULL), (5, 'five', NULL);";
            command.ExecuteNonQuery();
            Directory.CreateDirectory(Path.Combine(_root, "exports"));
        }

        public void Dispose()
        {
            _keeper.Dispose();
            Directory.Delete(_root, true);
        }

        private static ColumnDescription Column(string name, Type clrType, bool key = false) =>
            new() { Name = name, IsKey = key, IsNullable = !key, Type = new ColumnType { DbTypeName = "x", ClrType = clrType } };

        private static TableDescription Items()
        {
            var owners = new TableDescription { Schema = "main", Name = "Owners" };
            owners.Columns.AddRange(new[] { Column("Id", typeof(int), key: true), Column("Region", typeof(string)) });
            var items = new TableDescription { Schema = "main", Name = "Items" };
            items.Columns.AddRange(new[] { Column("Id", typeof(int), key: true), Column("Name", typeof(string)), Column("OwnerId", typeof(int)) });
            items.Associations.Add(new AssociationDescription { FkColumn = "OwnerId", PkColumn = "Id", Reference = owners });
            return items;
        }

        private DatabaseExporter Exporter(TopAsLimitExecutorFactory executors) =>
            new DatabaseExporter(new DatabaseExporterOptions
            {
                Version = "2.0", DatabaseConnectionString = _connectionString, StorageType = "FileSystem",
                StorageConnectionString = "RootPath=" + _root, ContainerName = "exports", BatchSize = 2,
            }, _provider).UsingSqlExecutorFactory(executors);

        [Fact]
        public async Task Export_writes_the_filtered_rows_in_key_ordered_batches_with_checksums_and_a_summary()
        {
            using (var update = _keeper.CreateCommand())
            {
                update.CommandText = "UPDATE Items SET Name = 'three 😀' WHERE Id = 3";
                update.ExecuteNonQuery();
            }
            var executors = new TopAsLimitExecutorFactory();
            var table = new TableFilterBuilder(Items());
            table.AddFilter("Name", SimpleColumnFilters.NotEqualTo, "skip");

            var metadata = await Exporter(executors).ExportDataAsync("exp1", new[] { table });

            var exported = Assert.Single(metadata.ExportedData);
            Assert.Equal(("main", "Items", 4, 2), (exported.Schema, exported.TableName, exported.EntitiesCount, exported.ExportFiles.Count));
            var reader = new DefaultStorageHandlerFactory().CreateReader("FileSystem", "RootPath=" + _root);
            var ids = new List<long>();
            var names = new List<string>();
            foreach (var file in exported.ExportFiles)
            {
                var bytes = File.ReadAllBytes(Path.Combine(_root, "exports", "exp1", file.Location.Key));
                Assert.Equal(ChecksumBuilder.ToChecksum(MD5.HashData(bytes)), file.Checksum);
                var batch = await reader.GetBlobDataAsync<List<Dictionary<string, object>>>(file.Location, CancellationToken.None);
                Assert.Equal(file.Checksum, batch.Checksum);
                ids.AddRange(batch.Result.Select(r => (long)r["Id"]));
                names.AddRange(batch.Result.Select(r => (string)r["Name"]));
            }
            Assert.Equal(new long[] { 1, 3, 4, 5 }, ids);
            // A character outside the basic plane is read back whole.
            Assert.Equal(new[] { "one", "three 😀", "four", "five" }, names);

            // The second batch resumes after the first batch's last key; the filter value and the key are parameters.
            var batches = executors.Queries.Where(q => q.CommandText.StartsWith("SELECT TOP(2)")).ToList();
            Assert.Equal("SELECT TOP(2) t.[Id], t.[Name], t.[OwnerId] FROM [main].[Items] AS t  WHERE t.[Name] != @p0 AND (t.[Id] > @key0) ORDER BY t.[Id] ASC", batches[1].CommandText);
            Assert.Equal(new object[] { "skip", 3 }, batches[1].CommandParams.Cast<SqlQueryParam>().Select(p => p.Value));

            var summary = Assert.Single(Directory.GetFiles(Path.Combine(_root, "exports", "exp1"), "ExportMetadata-exp1"));
            Assert.Contains(exported.ExportFiles[1].Checksum, File.ReadAllText(summary));
            Assert.Equal("2.0", JsonConvert.DeserializeObject<ExportMetadata>(File.ReadAllText(summary)).Version);
        }

        [Fact]
        public async Task Export_hashes_with_the_chosen_algorithm_and_refuses_an_unknown_one()
        {
            Assert.Throws<NotSupportedException>(() => Exporter(new TopAsLimitExecutorFactory()).UsingHashing("CRC32"));

            var metadata = await Exporter(new TopAsLimitExecutorFactory()).UsingHashing("SHA256")
                .ExportDataAsync("exp2", new[] { new TableFilterBuilder(Items()) });

            var file = metadata.ExportedData.Single().ExportFiles.First();
            var bytes = File.ReadAllBytes(Path.Combine(_root, "exports", "exp2", file.Location.Key));
            Assert.Equal(ChecksumBuilder.ToChecksum(SHA256.HashData(bytes)), file.Checksum);
        }

        [Fact]
        public void Filters_on_referenced_tables_join_them_and_bad_names_are_refused()
        {
            var table = new TableFilterBuilder(Items());
            table.AddAssociationFilter(associations => (associations.Single(), associations.Single().Reference.Columns[1]), SimpleColumnFilters.EqualTo, "north");
            table.AddFilter(t => t.Columns[1], SimpleColumnFilters.NotEqualTo, "skip");

            var count = table.GenerateCountQuery();
            Assert.Equal("SELECT COUNT(*) FROM [main].[Items] AS t INNER JOIN [main].[Owners] AS s0 ON t.[OwnerId] = s0.[Id] WHERE s0.[Region] = @p0 AND t.[Name] != @p1", count.CommandText.TrimEnd());
            Assert.Equal(new object[] { "north", "skip" }, count.CommandParams.Cast<SqlQueryParam>().Select(p => p.Value));
            Assert.EndsWith("WHERE s0.[Region] = @p0 AND t.[Name] != @p1 ORDER BY t.[Id] ASC", table.GenerateSelectQuery().CommandText);

            Assert.Throws<ArgumentException>(() => table.AddFilter("Missing", SimpleColumnFilters.EqualTo, 1));
            Assert.Throws<ArgumentException>(() => table.AddAssociationFilter("Missing", "Region", SimpleColumnFilters.EqualTo, 1));
            var noKey = Items();
            noKey.Columns[0].IsKey = false;
            Assert.Throws<InvalidOperationException>(() => new TableFilterBuilder(noKey).GenerateBatchSelectQuery(0, 10));
        }

        [Fact]
        public void Streams_hand_out_whole_characters_in_small_reads_and_checksum_what_was_read()
        {
            const string text = "añb€c";
            using var stream = new RawDataStream(new StringReader(text.Substring(2)), text.Substring(0, 2));
            var read = new List<byte>();
            var buffer = new byte[3];
            Assert.Throws<InvalidOperationException>(() => stream.Checksum);
            int count;
            while ((count = stream.Read(buffer, 0, 3)) > 0)
            {
                read.AddRange(buffer.Take(count));
            }

            Assert.Equal(text, Encoding.UTF8.GetString(read.ToArray()));
            Assert.Equal(ChecksumBuilder.ToChecksum(MD5.HashData(read.ToArray())), stream.Checksum);

            using var json = new JsonStream(new TableDataSerializer(new[] { new Dictionary<string, object> { ["Id"] = 1 } }));
            using var copy = new MemoryStream();
            json.CopyTo(copy, 2);
            Assert.Equal("[{\"Id\":1}]", Encoding.UTF8.GetString(copy.ToArray()));
            Assert.Equal(ChecksumBuilder.ToChecksum(MD5.HashData(copy.ToArray())), json.Checksum);
        }

        [Fact]
        public async Task Import_scripts_fill_the_embedded_templates_and_the_import_refuses_a_blank_identifier()
        {
            var scripts = new ImporterScriptsHandler();
            var insert = await scripts.InsertIntoTargetSqlAsync("exp", "[dbo].[Items]", new[] { "Name", "Order" }, "Id", "##Items_exp", "[datamigration].[NumericMappings]");
            Assert.Contains("MERGE INTO [dbo].[Items] AS target", insert.CommandText);
            Assert.Contains("INSERT ([Name],[Order]) VALUES (tmp.[Name],tmp.[Order])", insert.CommandText);
            Assert.Contains("INTO [datamigration].[NumericMappings]", insert.CommandText);

            using var value = new MemoryStream(new byte[] { 1 });
            var update = await scripts.UpdateLargeColumnSqlAsync("Id", "Data", "##Items_exp", 7, value);
            Assert.Contains("UPDATE [##Items_exp]", update.CommandText);
            Assert.Contains("SET [Data] = @value", update.CommandText);
            Assert.Equal(new object[] { 7, value }, update.CommandParams.Cast<SqlQueryParam>().Select(p => p.Value));

            foreach (var script in new[]
                     {
                         scripts.GetLargeColumnsToReplaceSqlAsync("Id", "Data", "##t", "##EXTERNAL##"),
                         scripts.UpdateReferencesSqlAsync("exp", "OwnerId", "##t", "[m]", "[dbo].[Owners]"),
                         scripts.CheckReferencesSqlAsync("exp", "OwnerId", "##t", "[m]", "[dbo].[Owners]"),
                         scripts.SaveSelfReferencesSqlAsync("exp", "[s]", "[dbo].[Items]", "Id", "ParentId", "##t"),
                         scripts.UpdateSelfReferencesSqlAsync("exp", "[dbo].[Items]", "[s]", "[m]", "ParentId"),
                     })
            {
                Assert.DoesNotContain("{", (await script).CommandText);
            }

            var importer = new DatabaseImporter(new StorageDatabaseImporterConfiguration
            {
                DatabaseConnectionString = _connectionString, StorageType = "FileSystem", StorageConnectionString = "RootPath=" + _root, ContainerName = "exports",
            }, _provider, null);
            await Assert.ThrowsAsync<ArgumentException>(() => importer.ImportDataAsync(" ", new OrderedTables(new[] { Items() }), Array.Empty<ImportMapping>(), CancellationToken.None));
        }
    }
}
