/*
 * Manager for queue processing records. It forwards the minute, hour, day and all-report
 * calculations to the records repository and returns records as a query. Each method only
 * delegates, and the calculations themselves run in the repository.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.Core.Model.Queues;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model;
namespace UiPath.Core.Services.Queues
{

    public class QueueProcessingRecordsManager : EntityManager<UiQueueProcessingRecord>
    {
        private readonly IQueueProcessingRecordsRepository _queueProcessingRecordsRepository;

        public QueueProcessingRecordsManager(IQueueProcessingRecordsRepository queueProcessingRecordsRepository)
            : base(queueProcessingRecordsRepository)
        {
            // The specific repository is taken from the base's mainRepo with an as cast, which
            // yields null if mainRepo is not an IQueueProcessingRecordsRepository.
            _queueProcessingRecordsRepository = mainRepo as IQueueProcessingRecordsRepository;
        }
        public async Task CalculateMinuteReports()
        {
            await _queueProcessingRecordsRepository.CalculateMinuteReports();
        }

        public async Task CalculateHourReports()
        {
            await _queueProcessingRecordsRepository.CalculateHourReports();
        }

        public async Task CalculateDaysReports()
        {
            await _queueProcessingRecordsRepository.CalculateDaysReports();
        }

        public async Task CalculateAllReports()
        {
            await _queueProcessingRecordsRepository.CalculateAllReports();
        }
        public IQueryable<UiQueueProcessingRecord> FindAll(string[] includedPaths = null)
        {
            // Passing noTracking false means the returned entities are tracked, so changes to them
            // can be saved.
            return _queueProcessingRecordsRepository.GetQuery(includedPaths, noTracking:false);
        }
    }
}
