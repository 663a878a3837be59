using System;
using System.Threading.Tasks;
using Abp.Dependency;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    /// <summary>
    /// The error logs of the monitoring (stats.ErrorLogs), of every tenant.
    /// </summary>
    public interface IErrorLogsRepository : ITransientDependency
    {
        /// <summary>
        /// Deletes the error logs stamped before the time given; answers how many.
        /// </summary>
        Task<int> DeleteOlderThanAsync(DateTime time);
    }
}
