/*
 * Applies connector test case events to the test case service. A create event passes straight
 * through, a single delete unlinks and tolerates a missing test case, and a batch delete unlinks
 * by id list. An update becomes either an update or a create, depending on whether the test case
 * already exists. Each message is mapped by AutoMapper into a command, and each handler method
 * resolves the service from its own short-lived dependency injection scope, disposed when the
 * method finishes. Only the update command is adjusted after mapping, by setting
 * AllowExternalEntity.
 */
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Handlers
{
    public class ConnectorTestCaseHandler :
        BaseEventHandler,
        IHandle<ConnectorTestCaseCreated>,
        IHandle<ConnectorTestCaseDeleted>,
        IHandle<ConnectorTestCasesDeleted>,
        IHandle<ConnectorTestCaseUpdated>
    {
        private readonly ILogger<ConnectorTestCaseHandler> _logger;
        private readonly IMapper _mapper;
        /// <summary>
        /// Used to open a new scope per message, so scoped services are not shared between
        /// messages.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public ConnectorTestCaseHandler(ILogger<ConnectorTestCaseHandler> logger, IMapper mapper, IServiceScopeFactory serviceScopeFactory, ISimpleServiceBus simpleServiceBus) : base(simpleServiceBus)
        {
            // A null dependency throws ArgumentNullException at construction time.
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _mapper = mapper ?? throw new System.ArgumentNullException(nameof(mapper));
            _serviceScopeFactory = serviceScopeFactory ?? throw new System.ArgumentNullException(nameof(serviceScopeFactory));
        }

        public async Task Handle(ConnectorTestCaseCreated message)
        {
            _logger.LogInformation($"Received {nameof(ConnectorTestCaseCreated)} event: {message}");

            var testCase = _mapper.Map<CreateTestCase>(message);

            using var scope = _serviceScopeFactory.CreateScope();
            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
            await testCaseService.CreateAsync(testCase);
        }

        public async Task Handle(ConnectorTestCaseDeleted message)
        {
            _logger.LogInformation($"Received {nameof(ConnectorTestCaseDeleted)} event: {message}");

            var testCase = _mapper.Map<UnlinkTestCase>(message);

            using var scope = _serviceScopeFactory.CreateScope();
            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();

            // Only CustomNotFoundException is caught and logged as a warning, so deleting an
            // already-missing test case is not treated as an error; other exceptions propagate.
            try
            {
                await testCaseService.UnlinkAsync(testCase);
            }
            catch(CustomNotFoundException e)
            {
                _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
            }
        }

        public async Task Handle(ConnectorTestCasesDeleted message)
        {
            _logger.LogInformation($"Received {nameof(ConnectorTestCasesDeleted)} event: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
            // There is no not-found handling here, so failures from the batch unlink propagate to
            // the caller.
            await testCaseService.UnlinkBatchAsync(message.Ids);
        }

        public async Task Handle(ConnectorTestCaseUpdated message)
        {
            _logger.LogInformation($"Received {nameof(ConnectorTestCaseUpdated)} event: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();

            // The result picks between two commands built from the same message: UpdateTestCase
            // when the id exists, CreateTestCase when it does not.
            var testCaseExists = await testCaseService.CheckIfExistsAsync(message.Id);

            if(testCaseExists)
            {
                var testCase = _mapper.Map<UpdateTestCase>(message);
                // Set only on the update path; the create path sends the mapped command unchanged.
                testCase.AllowExternalEntity = true;

                await testCaseService.UpdateAsync(testCase);
            }
            else
            {
                var testCase = _mapper.Map<CreateTestCase>(message);
                 await testCaseService.CreateAsync(testCase);
            }
        }
    }
}
