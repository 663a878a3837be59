/*
 * Reports database status by returning the injected status repository's connection test. The
 * returned task carries no value and completes or faults as that test does.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Interfaces.Repositories;

namespace UiPath.Orchestrator.Application.Services
{
    public class DatabaseStatusService : IStatusService
    {
		private readonly IStatusRepository _healthCheckRepository;

        public DatabaseStatusService(IStatusRepository repository)
        {
	        _healthCheckRepository = repository;
        }

        public Task GetStatus()
        {
            return _healthCheckRepository.TestConnection();
        }
    }
}
