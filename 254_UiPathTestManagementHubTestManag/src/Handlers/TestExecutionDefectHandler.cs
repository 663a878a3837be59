/*
 * Reacts to a DefectCreated event by routing the new defect to a connector when the test case's
 * project has one with defect capability. It creates a service scope per message and loads the
 * test case to find its project. It then maps the event into a CreateConnectorDefect command and
 * attaches the ids of requirements assigned to the test case. Finally it either sends that command
 * or publishes ConnectorDefectSynced with SyncStatus.None.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.Handlers
{
    public class TestExecutionDefectHandler : BaseEventHandler, IHandle<DefectCreated>
    {
        private readonly ILogger<TestExecutionDefectHandler> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IMapper _mapper;

        public TestExecutionDefectHandler(ILogger<TestExecutionDefectHandler> logger,
                                          IServiceScopeFactory serviceScopeFactory,
                                          ISimpleServiceBus simpleServiceBus,
                                          IMapper mapper) : base(simpleServiceBus)
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _serviceScopeFactory = serviceScopeFactory ?? throw new System.ArgumentNullException(nameof(serviceScopeFactory));
            _simpleServiceBus = simpleServiceBus ?? throw new System.ArgumentNullException(nameof(simpleServiceBus));
            _mapper = mapper ?? throw new System.ArgumentNullException(nameof(mapper));
        }

        public async Task Handle(DefectCreated message)
        {
            _logger.LogInformation($"Received {nameof(DefectCreated)} event: {message}");
            // Scoped services are resolved from a scope created for each message and disposed when
            // Handle returns, so separate events do not share service instances.
            using var scope = _serviceScopeFactory.CreateScope();

            var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
            var testCase = await testCaseService.GetByIdAsync(message.TestCaseId);

            // A missing test case ends handling with an exception, so neither a command nor an
            // event is emitted for that message.
            if (testCase == null)
            {
                throw new System.ArgumentNullException($"Entity with id {message.TestCaseId} not found.");
            }

            var createConnectorDefect = _mapper.Map<CreateConnectorDefect>(message);

            // ProjectId comes from the stored test case and replaces any value the mapper set; the
            // connector lookup below depends on it.
            createConnectorDefect.ProjectId = testCase.ProjectId;

            // The command lists the requirements assigned to this test case, as returned by the
            // test case service.
            var requirements = await testCaseService.GetAssignedRequirementIdsAsync(message.TestCaseId);
            createConnectorDefect.LinkedRequirements = requirements;

            var connectorService = scope.ServiceProvider.GetRequiredService<IConnectorService>();
            var connectors = await connectorService.GetWithCapabilityForProject(CapabilityType.Defect, createConnectorDefect.ProjectId);
            // Only the first connector returned is used; if several have defect capability, the
            // rest receive nothing, and which is first depends on the service's ordering.
            var defectConnector = connectors.FirstOrDefault();

            if (defectConnector != null)
            {
                // Domain carries the chosen connector's type as a string on the command before it
                // is sent.
                createConnectorDefect.Domain = defectConnector.TypeAsString;
                await _simpleServiceBus.Send(createConnectorDefect);
            }
            else
            {
                // With no defect connector, the handler publishes SyncStatus.None for this
                // defect's Id and CorrelationId instead of sending a command.
                var connectorDefectSynced = new ConnectorDefectSynced()
                {
                    CorrelationId = message.CorrelationId,
                    Id = message.Id,
                    SyncStatus = SyncStatus.None
                };

                await _simpleServiceBus.Publish(connectorDefectSynced);
            }
        }
    }
}
