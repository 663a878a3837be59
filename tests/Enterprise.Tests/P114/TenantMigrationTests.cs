using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Modules;
using Castle.MicroKernel.Registration;
using Enterprise.Tests.P007;
using Enterprise.Tests.P164;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Model.BackgroundTasks;
using UiPath.Orchestrator.Storage;
using UiPath.Orchestrator.TenantMigrations;
using UiPath.Orchestrator.TenantMigrations.Abstractions;
using UiPath.Orchestrator.TenantMigrations.BackgroundJobs;
using UiPath.Orchestrator.TenantMigrations.Helpers;
using UiPath.Orchestrator.TenantMigrations.Services;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DataMigration.Abstractions;
using UiPath.Platform.DatabaseOperations.DataMigration.Exporter;
using UiPath.Platform.DatabaseOperations.DataMigration.Importer;
using UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Storage.FileSystem;
using Xunit;

namespace Enterprise.Tests.P114
{
    /// <summary>The migration service's callback, as the handlers' HTTP client reaches it.</summary>
    internal sealed class CallbackRecorder : HttpMessageHandler, IHttpClientFactory
    {
        public List<(Uri Url, JObject Body)> Posts { get; } = new();

        public HttpClient CreateClient(string name) => new(this, disposeHandler: false);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Posts.Add((request.RequestUri, JObject.Parse(await request.Content.ReadAsStringAsync(cancellationToken))));
            return new HttpResponseMessage(HttpStatusCode.OK);
        }
    }

    public sealed class TenantMigrationTests : IDisposable
    {
        private readonly string _connectionString = $"Data Source=p114-{Guid.NewGuid():N};Mode=Memory;Cache=Shared";
        private readonly SqliteConnection _keeper;
        private readonly string _root = Path.Combine(Path.GetTempPath(), "p114-" + Guid.NewGuid().ToString("N"));
        private readonly UnitOfWorkProvider _provider = new(SqliteFactory.Instance, () => new DbTransactionStrategy());
        private readonly CallbackRecorder _callback = new();
        private readonly List<(Type Handler, object Args, BackgroundTaskOptions Options)> _enqueued = new();

        public TenantMigrationTests()
        {
            _keeper = new SqliteConnection(_connectionString);
            _keeper.Open();
            using var command = _keeper.CreateCommand();
            command.CommandText =
                "CREATE TABLE Robots(Id INTEGER PRIMARY KEY, TenantId INTEGER NOT NULL, Name TEXT);" +
                "CREATE TABLE RobotSessions(Id INTEGER PRIMARY KEY, RobotId INTEGER NOT NULL, State TEXT);" +
                "CREATE TABLE Editions(Id INTEGER PRIMARY KEY, Name TEXT);" +
                "INSERT INTO Robots VALUES (1, 1, 'a'), (2, 2, 'b'), (3, 1, 'c');" +
                "INSERT INTO RobotSessions VALUES (1, 1, 'on'), (2, 2, 'on'), (3, 3, 'off'), (4, 2, 'off');" +
                "INSERT INTO Editions VALUES (1, 'standard');";
            command.ExecuteNonQuery();
            Directory.CreateDirectory(Path.Combine(_root, "exports"));
        }

        public void Dispose()
        {
            _keeper.Dispose();
            Directory.Delete(_root, true);
        }

        private static ColumnDescription Column(string name, Type clrType, bool key = false, string dbType = "int") =>
            new() { Name = name, IsKey = key, IsNullable = !key, Type = new ColumnType { DbTypeName = dbType, ClrType = clrType } };

        private static TableDescription Table(string schema, string name, params ColumnDescription[] columns)
        {
            var table = new TableDescription { Schema = schema, Name = name };
            table.Columns.AddRange(columns);
            return table;
        }

        private static List<TableDescription> Schema(string schema)
        {
            var robots = Table(schema, "Robots", Column("Id", typeof(int), key: true), Column("TenantId", typeof(int)), Column("Name", typeof(string)));
            var sessions = Table(schema, "RobotSessions", Column("Id", typeof(int), key: true), Column("RobotId", typeof(int)), Column("State", typeof(string)));
            sessions.Associations.Add(new AssociationDescription { FkColumn = "RobotId", PkColumn = "Id", Reference = robots });
            var editions = Table(schema, "Editions", Column("Id", typeof(int), key: true), Column("Name", typeof(string)));
            return new List<TableDescription> { robots, sessions, editions };
        }

        private static T CallPrivate<T>(Type type, string name, params object[] args) =>
            (T)type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, args);

        private IUiBackgroundTaskService<UiBackgroundTask> BackgroundTasks() =>
            Proxy.Of<IUiBackgroundTaskService<UiBackgroundTask>>(call =>
            {
                _enqueued.Add((call.GenericArguments?.FirstOrDefault(), call.Arguments[0], (BackgroundTaskOptions)call.Arguments[1]));
                return Task.FromResult<IBackgroundTaskInfo>(null);
            });

        private TenantMigrationExporterTaskHandler Exporter(string connectionString) => new(
            new GlobalWorkflowServiceClient(_callback),
            new TenantMigrationValidator(),
            _provider,
            new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["ConnectionStrings:Default"] = connectionString }).Build(),
            new CustomWriterFactory(),
            BackgroundTasks());

        private static DataMoveBaseTaskHandlerArgs Args(string migrationId = "mig-1") => new()
        {
            MigrationId = migrationId,
            TenantId = 1,
            TenantKey = "tenant-key",
            IntermediaryStorageConnection = new Uri("https://account.blob.test/moves?sv=1&sig=abc"),
            CallbackUrl = "https://global.test/callbacks/mig-1",
        };

        [Fact]
        public async Task Export_takes_the_tenants_rows_directly_or_through_a_referenced_table_and_skips_tables_without_a_tenant()
        {
            var filtered = CallPrivate<IEnumerable<IFilteredTable>>(typeof(TenantMigrationExporterTaskHandler), "GenerateFilteredTables", Schema("main"), 1).ToList();

            var metadata = await new DatabaseExporter(new DatabaseExporterOptions
                {
                    DatabaseConnectionString = _connectionString, StorageType = "FileSystem", StorageConnectionString = _root, ContainerName = "exports", BatchSize = 1000,
                }, _provider)
                .UsingWriterFactory(new CustomWriterFactory())
                .UsingSqlExecutorFactory(new TopAsLimitExecutorFactory())
                .ExportDataAsync("mig-1", filtered);

            Assert.Equal(new[] { ("Robots", 2), ("RobotSessions", 2) }, metadata.ExportedData.Select(t => (t.TableName, t.EntitiesCount)));
            Assert.True(File.Exists(Path.Combine(_root, "exports", "mig-1", "ExportMetadata-mig-1")));
            Assert.Throws<NotImplementedException>(() => new CustomWriterFactory().CreateWriter("Minio", "x"));
        }

        [Fact]
        public void Audit_logs_are_taken_through_their_tenant_links_once_each_in_key_order()
        {
            var audit = Table("dbo", "AuditLogs", Column("Id", typeof(long), key: true), Column("Action", typeof(string)));
            var filter = Assert.IsType<AuditLogsFilter>(Assert.Single(CallPrivate<IEnumerable<IFilteredTable>>(typeof(TenantMigrationExporterTaskHandler), "GenerateFilteredTables", new List<TableDescription> { audit }, 7)));

            Assert.Contains("SELECT COUNT(DISTINCT a.Id)", filter.GenerateCountQuery().CommandText);
            var batch = filter.GenerateBatchSelectQuery(40L, 100);
            Assert.Contains("SELECT DISTINCT TOP(100)a.[Id], a.[Action]", batch.CommandText);
            Assert.EndsWith("WHERE ae.TenantId = @tenantId AND a.Id > @startAfter ORDER BY a.[Id] ASC", batch.CommandText);
            Assert.Equal(new object[] { 7, 40L }, batch.CommandParams.Cast<SqlQueryParam>().Select(p => p.Value));
        }

        [Fact]
        public void Import_orders_by_links_the_schema_does_not_declare()
        {
            var tenants = Table("dbo", "Tenants", Column("Id", typeof(int), key: true));
            var users = Table("dbo", "Users", Column("Id", typeof(long), key: true), Column("TenantId", typeof(int)));
            var jobs = Table("dbo", "Jobs", Column("Id", typeof(long), key: true), Column("TenantId", typeof(int)), Column("CreatorUserId", typeof(long)),
                Column("LastModifierUserId", typeof(long)), Column("RowVersion", typeof(byte[]), dbType: "timestamp"));
            tenants.Associations.Add(new AssociationDescription { FkColumn = "Id", PkColumn = "Id", Reference = users });
            var tables = new List<TableDescription> { tenants, users, jobs };

            CallPrivate<object>(typeof(TenantMigrationImporterTaskHandler), "AddNotDeclaredAssociations", tables);

            Assert.Empty(tenants.Associations);
            Assert.Equal(new[] { ("TenantId", "Tenants"), ("CreatorUserId", "Users"), ("LastModifierUserId", "Users") },
                jobs.Associations.Select(a => (a.FkColumn, a.Reference.Name)));
            Assert.True(jobs.Columns.Single(c => c.Name == "RowVersion").IsAutoGenerated);
            // The tenant row itself is not imported (the tenant mappings point at the target's).
            Assert.Equal(new[] { "Users", "Jobs" }, new OrderedTables(tables, new[] { "[dbo].[Tenants]" }).Select(t => t.Name));

            var ex = Assert.Throws<TargetInvocationException>(() => CallPrivate<object>(typeof(TenantMigrationImporterTaskHandler), "AddNotDeclaredAssociations", new List<TableDescription> { tenants }));
            Assert.IsType<InvalidOperationException>(ex.InnerException);
        }

        [Fact]
        public async Task A_refused_or_failed_database_move_is_reported_to_the_callback_and_queues_no_storage_move()
        {
            await Exporter(_connectionString).ExecuteAsync(Args(migrationId: " "), new UiBackgroundTask());
            // No SQL Server here: the explorer cannot connect, and its error is the reason.
            await Exporter("Server=127.0.0.1,1;Database=orchestrator").ExecuteAsync(Args(), new UiBackgroundTask());

            Assert.Empty(_enqueued);
            Assert.Equal(2, _callback.Posts.Count);
            Assert.All(_callback.Posts, p => Assert.Equal(new Uri("https://global.test/callbacks/mig-1"), p.Url));
            Assert.False(string.IsNullOrEmpty((string)_callback.Posts[0].Body["reason"]));
            Assert.Equal(("Completed", false), ((string)_callback.Posts[1].Body["status"], (bool)_callback.Posts[1].Body["success"]));
            Assert.False(string.IsNullOrEmpty((string)_callback.Posts[1].Body["reason"]));
        }

        private sealed class FinishedMove : TenantMigrationsDatabaseMoveTaskHandler<DataMoveBaseTaskHandlerArgs>
        {
            public FinishedMove(TenantMigrationRole role, IGlobalWorkflowServiceClient client, IUiBackgroundTaskService<UiBackgroundTask> tasks)
                : base(null, client, new TenantMigrationValidator(), tasks) => Role = role;

            protected override TenantMigrationRole Role { get; }

            protected override Task<OperationResult<string>> ExecuteDataMoveAsync(DataMoveBaseTaskHandlerArgs args, CancellationToken ct) =>
                Task.FromResult(OperationResult<string>.Successful("db-sum"));
        }

        [Theory]
        [InlineData(TenantMigrationRole.Source, DataMoveCopyType.Source)]
        [InlineData(TenantMigrationRole.Target, DataMoveCopyType.Destination)]
        public async Task A_finished_database_move_queues_the_storage_move_with_its_checksum_in_the_same_task_context(TenantMigrationRole role, DataMoveCopyType copy)
        {
            await new FinishedMove(role, new GlobalWorkflowServiceClient(_callback), BackgroundTasks())
                .ExecuteAsync(Args(), new UiBackgroundTask { TenantId = 1, UserId = 9 });

            var (handler, args, options) = Assert.Single(_enqueued);
            Assert.Equal(typeof(TenantMigrationsStorageMoveTaskHandler), handler);
            var move = Assert.IsType<StorageMoveTaskHandlerArgs>(args);
            Assert.Equal((copy, "db-sum", "mig-1", "tenant-key"), (move.DataMoveCopyType, move.DatabaseMoveChecksum, move.MigrationId, move.TenantKey));
            Assert.Equal((1, 9L), (options.TenantId, options.UserId));
            Assert.Empty(_callback.Posts);
        }

        [Fact]
        public async Task Storage_move_reports_the_database_checksum_for_a_folder_and_a_copy_failure_for_an_unreachable_container()
        {
            Directory.CreateDirectory(Path.Combine(_root, "t1"));
            File.WriteAllText(Path.Combine(_root, "t1", "robot.log"), "log");
            var handler = new TenantMigrationsStorageMoveTaskHandler(new GlobalWorkflowServiceClient(_callback), new StorageManager(new FileSystemStorageClient(_root)));
            var folder = new StorageMoveTaskHandlerArgs { IntermediaryStorageConnection = new Uri(Path.Combine(_root, "exports")), DatabaseMoveChecksum = "db-sum", CallbackUrl = "https://global.test/cb" };
            var container = new StorageMoveTaskHandlerArgs { IntermediaryStorageConnection = new Uri("http://127.0.0.1:1/moves?sig=x"), TenantKey = "t1", TenantId = 1, CallbackUrl = "https://global.test/cb" };

            Assert.Same(BackgroundTaskResult.Ok, await handler.ExecuteAsync(folder, new UiBackgroundTask()));
            Assert.Same(BackgroundTaskResult.Ok, await handler.ExecuteAsync(container, new UiBackgroundTask()));

            Assert.Equal((true, "db-sum"), ((bool)_callback.Posts[0].Body["success"], (string)_callback.Posts[0].Body["dataVerificationChecksum"]));
            Assert.False((bool)_callback.Posts[1].Body["success"]);
            Assert.False(string.IsNullOrEmpty((string)_callback.Posts[1].Body["reason"]));
        }

        [Fact]
        public void Intermediary_storage_addresses_become_the_writer_factorys_type_container_and_connection()
        {
            var sas = StorageConnectionInformation.FromSasUrl(new Uri("https://acct.blob.core.test/moves?sv=2020&sig=a%2Bb"));
            Assert.Equal(("Azure", "moves", "BlobEndpoint=https://acct.blob.core.test;SharedAccessSignature=sv=2020&sig=a+b"), (sas.Type, sas.ContainerName, sas.ConnectionString));
            var folder = StorageConnectionInformation.FromDirectory(new Uri("file:///data/moves/mig"));
            Assert.Equal(("FileSystem", "mig"), (folder.Type, folder.ContainerName));
            Assert.Throws<ArgumentException>(() => StorageConnectionInformation.FromSasUrl(new Uri("moves", UriKind.Relative)));
            Assert.Throws<ArgumentException>(() => StorageConnectionInformation.FromDirectory(new Uri("https://acct/moves")));
        }

        [Fact]
        public void Import_mappings_go_to_the_guid_or_numeric_table_by_key_type_and_the_connection_string_is_not_encrypted_unless_asked()
        {
            var resiliency = new ImportResiliency(null);
            var byGuid = Table("dbo", "Folders", Column("Key", typeof(Guid), key: true), Column("Id", typeof(long), key: true));
            Assert.Equal("[datamigration].[GuidMappings]", resiliency.GetMappingTableName(byGuid));
            Assert.Equal("[datamigration].[NumericMappings]", resiliency.GetMappingTableName(byGuid, "Id"));
            Assert.Null(resiliency.GetMappingTableName(byGuid, "Missing"));
            Assert.Null(resiliency.InitializeAsync("mig-1").Result);

            IConfiguration config = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["ConnectionStrings:Default"] = "Server=db;Database=o", ["ConnectionStrings:Secure"] = "Server=db;Encrypt=True",
            }).Build();
            Assert.Equal("server=db;database=o;Encrypt=False", config.GetConnectionStringWithEncryptionOptionHandling("Default"));
            Assert.Equal("server=db;encrypt=True", config.GetConnectionStringWithEncryptionOptionHandling("Secure"));
        }

        [Fact]
        public void Hashes_follow_the_values_and_their_order_and_ignore_nulls()
        {
            var hash = new HashBuilder().Append(1).Append("a").ComputeHash();
            Assert.Equal(hash, new HashBuilder().Append(1).Append(null).Append("a").ComputeHash());
            Assert.NotEqual(hash, new HashBuilder().Append("a").Append(1).ComputeHash());
            Assert.Equal(string.Empty, new HashBuilder().ComputeHash());
        }

        [DependsOn(typeof(TenantMigrationsModule))]
        public sealed class TenantMigrationsHostModule : AbpModule
        {
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void The_module_registers_the_move_handlers_and_their_services_only_when_enabled(bool enabled)
        {
            using var bootstrapper = AbpBootstrapper.Create<TenantMigrationsHostModule>(o => o.IocManager = new IocManager());
            bootstrapper.IocManager.IocContainer.Register(
                Component.For<IOptions<TenantMigrationsOptions>>().Instance(Options.Create(new TenantMigrationsOptions { ModuleEnabled = enabled })),
                Component.For<Castle.Core.Logging.ILogger>().Instance(Castle.Core.Logging.NullLogger.Instance));
            bootstrapper.Initialize();
            var ioc = bootstrapper.IocManager;

            Assert.Equal(enabled, ioc.IsRegistered<TenantMigrationExporterTaskHandler>());
            Assert.Equal(enabled, ioc.IsRegistered<TenantMigrationImporterTaskHandler>());
            Assert.Equal(enabled, ioc.IsRegistered<TenantMigrationsStorageMoveTaskHandler>());
            Assert.Equal(enabled, ioc.IsRegistered<IImportResiliency>());
            Assert.Equal(enabled, ioc.IsRegistered<IGlobalWorkflowServiceClient>());
            if (enabled)
            {
                Assert.IsType<CustomWriterFactory>(ioc.Resolve<IStorageWriterFactory>());
                Assert.IsType<TenantMigrationValidator>(ioc.Resolve<ITenantMigrationValidator>());
            }
        }
    }
}
