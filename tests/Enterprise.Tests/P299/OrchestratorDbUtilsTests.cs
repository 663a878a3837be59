using System.Data;
using System.Threading.Tasks;
using DataMigrator.Orchestrator.Models;
using DataMigrator.Orchestrator.Utils;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Enterprise.Tests.P299
{
    public class OrchestratorDbUtilsTests
    {
        // The checksum query is SQL Server's; SQLite rejects it, which takes the error path.
        [Fact]
        public async Task CalculateCheckSum_ReturnsThePartialSumAndClosesTheConnectionWhenAQueryFails()
        {
            using var connection = new SqliteConnection("DataSource=:memory:");
            var options = new DbContextOptionsBuilder<OrchestratorDbContext>().UseSqlite(connection).Options;

            var checksum = await OrchestratorDbUtils.CalculateCheckSum(() => new OrchestratorDbContext(options));

            Assert.Equal(string.Empty, checksum);
            Assert.Equal(ConnectionState.Closed, connection.State);
        }
    }
}
