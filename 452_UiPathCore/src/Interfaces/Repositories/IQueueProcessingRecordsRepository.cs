/*
 * Queue processing record repository that adds report calculations at minute, hour and day levels,
 * plus one that calculates all reports.
 */
using Abp.Dependency;
using System.Threading.Tasks;
using UiPath.Core.Model.Queues;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IQueueProcessingRecordsRepository : IUiPathRepository<UiQueueProcessingRecord>, ITransientDependency
    {
        Task CalculateMinuteReports();

        Task CalculateHourReports();

        Task CalculateDaysReports();

        Task CalculateAllReports();
    }
}
