using System;
using System.Threading.Tasks;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Repositories
{
    /// <summary>
    /// The monitoring's error logs (stats.ErrorLogs), which have no entity in the context.
    /// </summary>
    public class ErrorLogsRepository : IErrorLogsRepository
    {
        private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

        public ErrorLogsRepository(IDbContextProvider<UiPathDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public Task<int> DeleteOlderThanAsync(DateTime time)
        {
            return _dbContextProvider.GetDbContext().Database.ExecuteSqlCommandAsync("DELETE FROM [stats].[ErrorLogs] WHERE [TimeStamp] < @p0", time);
        }
    }
}
