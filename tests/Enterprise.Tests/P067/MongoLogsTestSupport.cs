using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Abp;
using Abp.Dependency;
using Abp.Modules;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.OData.ModelBuilder;
using MongoDB.Driver;
using NLog.Mongo;
using NLog.Targets;
using UiPath.Orchestrator.Application.Dto.Logging;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.OData;
using UiPath.Orchestrator.Core.Web;
using UiPath.Orchestrator.Logs.MongoDb;

namespace Enterprise.Tests.P067
{
    /// <summary>
    /// The server's start as far as this part goes: the framework bootstrapped with the MongoDB logs
    /// module, after the host has registered the log read target, its logger, tenant store and
    /// tenant cache.
    /// </summary>
    internal sealed class MongoLogsHost : IDisposable
    {
        public MongoLogsHost(Target readTarget)
        {
            Bootstrapper = AbpBootstrapper.Create<MongoLogsTestModule>(options => options.IocManager = new IocManager());
            Bootstrapper.IocManager.IocContainer.Register(
                Component.For<LogReaderConfiguration>().Instance(new LogReaderConfiguration { ReadTarget = readTarget }),
                Component.For<ILogger, IUiPathLogger>().Instance(Logger),
                Component.For<ITenantStore>().Instance(TenantStore),
                Component.For<ITenantCache>().Instance(TenantCache));
            Bootstrapper.Initialize();
        }

        public AbpBootstrapper Bootstrapper { get; }

        public IIocManager IocManager => Bootstrapper.IocManager;

        public RecordingLogger Logger { get; } = new RecordingLogger();

        public TenantStore TenantStore { get; } = new TenantStore();

        public TenantCache TenantCache { get; } = new TenantCache();

        public static MongoTarget MongoTarget() => new MongoTarget
        {
            ConnectionString = "mongodb://127.0.0.1:27017/?serverSelectionTimeoutMS=300",
            DatabaseName = "orchestrator",
            CollectionName = "robotLogs"
        };

        public void Dispose() => Bootstrapper.Dispose();
    }

    /// <summary>
    /// The MongoDB logs module with an event bus of the host's own: the framework's default bus is
    /// one for the whole process, which the other tests' hosts would share.
    /// </summary>
    [DependsOn(typeof(OrchestratorMongoLogsModule))]
    public sealed class MongoLogsTestModule : AbpModule
    {
        public override void PreInitialize() => Configuration.EventBus.UseDefaultEventBus = false;
    }

    /// <summary>
    /// The web layer's query options of a request with this query string, over a model with one
    /// entity set of T.
    /// </summary>
    internal sealed class QueryOptions<T> : IQueryOptions<T, long> where T : class
    {
        public QueryOptions(string queryString)
        {
            var builder = new ODataConventionModelBuilder();
            builder.EntitySet<T>("Items");
            var context = new DefaultHttpContext();
            context.Request.QueryString = new QueryString(queryString);
            ODataQueryOptions = new ODataQueryOptions<T>(
                new ODataQueryContext(builder.GetEdmModel(), typeof(T), new Microsoft.OData.UriParser.ODataPath()), context.Request);
        }

        public static QueryOptions<T> Filter(string filter, string rest = "")
            => new QueryOptions<T>("?$filter=" + Uri.EscapeDataString(filter) + rest);

        public ODataQueryOptions<T> ODataQueryOptions { get; }
    }

    internal sealed class RecordingLogger : LevelFilteredLogger, IUiPathLogger
    {
        public RecordingLogger() : base(LoggerLevel.Debug)
        {
        }

        public List<RequestContextData> Written { get; } = new List<RequestContextData>();

        public List<(string Message, Exception Exception)> Errors { get; } = new List<(string, Exception)>();

        public Func<RequestContextData, bool> FailWhen { get; set; } = entry => false;

        public void WriteLog(RequestContextData contextData)
        {
            if (FailWhen(contextData))
            {
                throw new InvalidOperationException("the log can't be written");
            }

            Written.Add(contextData);
        }

        public override ILogger CreateChildLogger(string loggerName) => this;

        protected override void Log(LoggerLevel loggerLevel, string loggerName, string message, Exception exception)
        {
            if (loggerLevel == LoggerLevel.Error)
            {
                Errors.Add((message, exception));
            }
        }
    }

    internal sealed class TenantStore : ITenantStore
    {
        public Dictionary<int, TenantInfo> Tenants { get; } = new Dictionary<int, TenantInfo>();

        public int Lookups { get; private set; }

        public TenantInfo Find(int tenantId)
        {
            Lookups++;
            return Tenants.TryGetValue(tenantId, out var tenant) ? tenant : null;
        }

        public TenantInfo Find(string tenancyName) => Tenants.Values.FirstOrDefault(t => t.TenancyName == tenancyName);
    }

    internal sealed class TenantCache : ITenantCache
    {
        public Dictionary<int, TenantCacheItem> Items { get; } = new Dictionary<int, TenantCacheItem>();

        public TenantCacheItem Get(int tenantId) => Items.TryGetValue(tenantId, out var item) ? item : null;

        public TenantCacheItem GetOrNull(int tenantId) => Get(tenantId);
        public TenantCacheItem GetOrNull(string tenancyName) => null;
    }

    internal sealed class Session : IAbpSession
    {
        public long? UserId => null;

        public int? TenantId { get; set; }

        public MultiTenancySides MultiTenancySide => TenantId.HasValue ? MultiTenancySides.Tenant : MultiTenancySides.Host;

        public long? ImpersonatorUserId => null;

        public int? ImpersonatorTenantId => null;

        public IDisposable Use(int? tenantId, long? userId) => throw new NotSupportedException();
    }

    /// <summary>
    /// A store over documents in memory; its export cursor hands them out in batches and can fail
    /// after the first one.
    /// </summary>
    internal sealed class InMemoryLogsStore : IMongoLogsStore
    {
        public List<MongoUiLog> Logs { get; } = new List<MongoUiLog>();

        public int ExportBatchSize { get; set; } = 2;

        public Exception ExportFailure { get; set; }

        public ExtractedQueryOptions LastOptions { get; private set; }

        public Task<IEnumerable<MongoUiLog>> SearchAsync(ExtractedQueryOptions extractedQueryOptions, CancellationToken cancellationToken = default)
        {
            LastOptions = extractedQueryOptions;
            return Task.FromResult(Logs.Skip(extractedQueryOptions.Skip ?? 0).Take(extractedQueryOptions.Take ?? int.MaxValue));
        }

        public Task<long> GetCountAsync(ExtractedQueryOptions extractedQueryOptions = null, CancellationToken cancellationToken = default)
        {
            LastOptions = extractedQueryOptions;
            return Task.FromResult((long)Logs.Count);
        }

        public Task<IAsyncCursor<MongoUiLog>> ProduceExportLogsAsync(ExtractedQueryOptions extractedQueryOptions, CancellationToken cancellationToken = default)
        {
            LastOptions = extractedQueryOptions;
            return Task.FromResult<IAsyncCursor<MongoUiLog>>(new Cursor(Logs.Chunk(ExportBatchSize).ToList(), ExportFailure));
        }

        private sealed class Cursor : IAsyncCursor<MongoUiLog>
        {
            private readonly List<MongoUiLog[]> _batches;
            private readonly Exception _failure;
            private int _index = -1;

            public Cursor(List<MongoUiLog[]> batches, Exception failure)
            {
                _batches = batches;
                _failure = failure;
            }

            public IEnumerable<MongoUiLog> Current => _batches[_index];

            public bool MoveNext(CancellationToken cancellationToken = default)
            {
                if (_failure != null && _index == 0)
                {
                    throw _failure;
                }

                return ++_index < _batches.Count;
            }

            public Task<bool> MoveNextAsync(CancellationToken cancellationToken = default) => Task.FromResult(MoveNext(cancellationToken));

            public void Dispose()
            {
            }
        }
    }

    internal sealed class CsvLogsWriter : IExportWriter<LogReportableDto>
    {
        public void WriteHeader(Stream stream) => Write(stream, "Level,Message,HostMachineName\n");

        public void WriteRows(Stream stream, IEnumerable<LogReportableDto> rows)
        {
            foreach (var row in rows)
            {
                Write(stream, $"{row.Level},{row.Message},{row.HostMachineName}\n");
            }
        }

        private static void Write(Stream stream, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
