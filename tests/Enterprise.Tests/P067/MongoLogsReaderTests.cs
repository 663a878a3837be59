using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Castle.MicroKernel;
using MongoDB.Bson;
using Microsoft.OData;
using Microsoft.OData.UriParser;
using UiPath.Orchestrator.Application.Dto.Logging;
using UiPath.Orchestrator.Application.Interfaces.Logs;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Logs.MongoDb;
using Xunit;

namespace Enterprise.Tests.P067
{
    /// <summary>
    /// The logs reader as the module registers it (the store it is given keeps the documents in
    /// memory, as reading a collection needs MongoDB).
    /// </summary>
    public class MongoLogsReaderTests : IDisposable
    {
        private readonly MongoLogsHost _host = new MongoLogsHost(MongoLogsHost.MongoTarget());
        private readonly InMemoryLogsStore _store = new InMemoryLogsStore();
        private readonly ILogsReader _reader;

        public MongoLogsReaderTests()
        {
            for (var i = 1; i <= 5; i++)
            {
                _store.Logs.Add(new MongoUiLog
                {
                    BsonId = ObjectId.GenerateNewId(),
                    Level = (LogLevel)(i % 5),
                    Message = "message " + i,
                    MachineName = "HOST-" + i,
                    TimeStamp = new DateTime(2024, 1, i, 0, 0, 0, DateTimeKind.Utc)
                });
            }

            _reader = _host.IocManager.IocContainer.Resolve<ILogsReader>(new Arguments { { "mongoDataProvider", _store } });
        }

        public void Dispose() => _host.Dispose();

        [Fact]
        public async Task FindAll_ReturnsThePageAsLogEntries_WithTheCountOfAllMatches()
        {
            var query = QueryOptions<LogDto>.Filter("Level eq 'Error' and contains(Message,'mess')", "&$orderby=TimeStamp desc&$skip=1&$top=2");

            var result = await _reader.FindAllAsync(query);

            Assert.Equal(new[] { ("message 2", "HOST-2"), ("message 3", "HOST-3") },
                result.Data.Select(log => (log.Message, log.HostMachineName)));
            Assert.Equal(5, result.TotalEntitiesNumber);

            var options = _store.LastOptions;
            Assert.Equal((1, 2, "TimeStamp", false), (options.Skip, options.Take, options.SortExpression, options.SortAscending));
            var level = Assert.Single(options.Filter.BinaryOperationFilters);
            Assert.Equal(("Level", BinaryOperatorKind.Equal, "4"), (level.PropertyName, level.OperatorKind, ((ODataEnumValue)level.Value).Value));
            Assert.Equal("Message", Assert.Single(options.Filter.ContainsFilter.PropertyNames));
            Assert.Equal("mess", options.Filter.ContainsFilter.Value);
        }

        [Fact]
        public async Task TotalCount_CountsTheMatches()
        {
            Assert.Equal(5, await _reader.GetTotalCountAsync(QueryOptions<LogDto>.Filter("Level eq 'Info'")));
            Assert.Equal("Level", _store.LastOptions.Filter.BinaryOperationFilters.Single().PropertyName);
        }

        [Fact]
        public async Task Filter_OfAnotherShapeThanComparisonsAndOneTextSearch_IsRefused()
        {
            await Assert.ThrowsAsync<NotSupportedException>(
                () => _reader.FindAllAsync(QueryOptions<LogDto>.Filter("Level eq 'Error' or RobotName eq 'r1'")));
            await Assert.ThrowsAsync<NotSupportedException>(
                () => _reader.FindAllAsync(QueryOptions<LogDto>.Filter("contains(Message,'a') or contains(RobotName,'b')")));
        }

        [Fact]
        public async Task Export_WritesEveryMatchingLog_BatchByBatch_AndClosesTheStream()
        {
            var stream = new MemoryStream();

            var result = await _reader.ExportAsync(new CsvLogsWriter(), new QueryOptions<LogReportableDto>(""), stream);

            Assert.Equal(5, result.RowCount);
            Assert.False(stream.CanWrite);
            var lines = Encoding.UTF8.GetString(stream.ToArray()).TrimEnd('\n').Split('\n');
            Assert.Equal("Level,Message,HostMachineName", lines[0]);
            Assert.Equal(Enumerable.Range(1, 5).Select(i => $"{(LogLevel)(i % 5)},message {i},HOST-{i}"), lines.Skip(1));
        }

        [Fact]
        public async Task Export_ThatFailsReadingTheStore_IsLoggedAndRethrown()
        {
            var failure = new TimeoutException("no server");
            _store.ExportFailure = failure;
            var stream = new MemoryStream();

            var thrown = await Assert.ThrowsAsync<TimeoutException>(
                () => _reader.ExportAsync(new CsvLogsWriter(), new QueryOptions<LogReportableDto>(""), stream));

            Assert.Same(failure, thrown);
            Assert.Same(failure, Assert.Single(_host.Logger.Errors).Exception);
            Assert.False(stream.CanWrite);
        }
    }
}
