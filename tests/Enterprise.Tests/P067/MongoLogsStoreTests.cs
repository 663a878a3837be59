using System;
using System.Reflection;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;
using UiPath.Orchestrator.Application.Dto.Logging;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Logs.MongoDb;
using Xunit;

namespace Enterprise.Tests.P067
{
    /// <summary>
    /// The queries the store sends to MongoDB, built from a request's OData query and rendered
    /// without a server (running them needs MongoDB).
    /// </summary>
    public class MongoLogsStoreTests
    {
        private static readonly MongoLoggingSettings Settings = new MongoLoggingSettings
        {
            ConnectionString = "mongodb://127.0.0.1:27017",
            DatabaseName = "orchestrator",
            CollectionName = "robotLogs"
        };

        /// <summary>
        /// The filter built from the query; built twice from the same options, as a page and its
        /// count are, it must come out the same.
        /// </summary>
        private static BsonDocument Filter(string filter, int? tenantId = null, TenantCache tenantCache = null)
        {
            var store = new MongoLogsStore(new Session { TenantId = tenantId }, tenantCache ?? new TenantCache(), Settings);
            var options = QueryOptions<LogDto>.Filter(filter).Extract();
            var build = typeof(MongoLogsStore).GetMethod("BuildFilterDefinition", BindingFlags.NonPublic | BindingFlags.Instance);
            var first = ((FilterDefinition<MongoUiLog>)build.Invoke(store, new object[] { options })).Render(RenderArgs());
            var second = ((FilterDefinition<MongoUiLog>)build.Invoke(store, new object[] { options })).Render(RenderArgs());
            Assert.Equal(first, second);
            return first;
        }

        private static BsonDocument Sort(string orderBy)
        {
            var options = new QueryOptions<LogDto>("?$orderby=" + Uri.EscapeDataString(orderBy)).Extract();
            var definition = (SortDefinition<MongoUiLog>)typeof(MongoLogsStore)
                .GetMethod("BuildSortDefinition", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { options });
            return definition.Render(RenderArgs());
        }

        private static RenderArgs<MongoUiLog> RenderArgs()
            => new RenderArgs<MongoUiLog>(BsonSerializer.SerializerRegistry.GetSerializer<MongoUiLog>(), BsonSerializer.SerializerRegistry);

        [Fact]
        public void Comparisons_AreJoinedWithAnd_OnTheStoredElementsAndTheirStoredTypes()
        {
            var filter = Filter("Level ge UiPath.Orchestrator.DataContracts.LogLevel'Warn' and TimeStamp gt 1970-01-01T02:00:01+02:00"
                + " and HostMachineName eq 'M1' and JobKey eq 5c3d1d2e-0000-0000-0000-000000000001 and MachineId ne 3");

            Assert.Equal(BsonDocument.Parse(@"{
                levelOrdinal: { $gte: 3 },
                Date: { $gt: ISODate('1970-01-01T00:00:01Z') },
                machineName: 'M1',
                jobId: '5c3d1d2e-0000-0000-0000-000000000001',
                machineId: { $ne: '3' } }"), filter);
        }

        [Fact]
        public void Level_NamedByItsMember_IsComparedByItsOrdinal()
        {
            Assert.Equal(BsonDocument.Parse("{ levelOrdinal: 4 }"), Filter("Level eq 'Error'"));
        }

        [Fact]
        public void TextSearch_MatchesAnyOfTheProperties_LiterallyAndIgnoringCase()
        {
            var filter = Filter("Level eq 'Info' and (contains(Message,'a.b') or contains(RobotName,'a.b'))");

            Assert.Equal(BsonDocument.Parse(@"{
                levelOrdinal: 2,
                $or: [ { $nor: [ { } ] }, { Message: /a\.b/i }, { robotName: /a\.b/i } ] }"), filter);
        }

        [Fact]
        public void TenantSession_ScopesToTheCachedTenantsKey_OrToNoKeyWhenTheTenantIsNotCached()
        {
            var cache = new TenantCache();
            cache.Items[1] = new UiTenantCacheItem { Key = "tenant-one" };

            Assert.Equal(BsonDocument.Parse("{ levelOrdinal: 4, tenantKey: 'tenant-one' }"), Filter("Level eq 'Error'", 1, cache));
            Assert.Equal(BsonDocument.Parse("{ levelOrdinal: 4, tenantKey: null }"), Filter("Level eq 'Error'", 2, cache));
        }

        [Fact]
        public void Sort_UsesTheStoredElements_LevelByItsOrdinal()
        {
            Assert.Equal(BsonDocument.Parse("{ levelOrdinal: -1 }"), Sort("Level desc"));
            Assert.Equal(BsonDocument.Parse("{ machineName: 1 }"), Sort("HostMachineName"));
            Assert.Equal(BsonDocument.Parse("{ Date: -1 }"), Sort("TimeStamp desc"));
        }
    }
}
