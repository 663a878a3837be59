/*
 * Inserts processing-exception records through a generic repository and returns the id the store
 * assigns. The repository call is awaited so that callers receive the key of the newly saved row
 * rather than a pending task.
 */
using System.Threading.Tasks;
using UiPath.Core.Interfaces.Repositories;
using UiPath.Core.Model.Queues;

namespace UiPath.Core.Services.Queues
{
    /// <summary>
    /// Domain service for processing exceptions.
    /// </summary>
    public class ProcessingExceptionsManager : DomainServiceBase
    {
        private readonly IUiPathRepository<UiProcessingException> _processingExceptionsRepository;

        public ProcessingExceptionsManager(IUiPathRepository<UiProcessingException> processingExceptionsRepository)
        {
            _processingExceptionsRepository = processingExceptionsRepository;
        }

        public async Task<long> InsertAndGetId(UiProcessingException processingException)
        {
            return await _processingExceptionsRepository.InsertAndGetIdAsync(processingException);
        }
    }
}
