/*
 * Turns requirement events from a connector into calls on the requirement service. A create event
 * becomes a create, a single delete becomes an unlink, and a batch delete becomes a batch unlink
 * by id list. An update becomes either an update or a create, depending on whether the requirement
 * already exists. Each message is mapped by AutoMapper into a command object, and each handler
 * method resolves the service from its own dependency injection scope, so scoped dependencies live
 * only as long as one message. The logger, mapper and bus are supplied once through the
 * constructor and shared across messages.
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
    // Requirements handler
    public class ConnectorRequirementHandler :
        BaseEventHandler,
        IHandle<ConnectorRequirementCreated>,
        IHandle<ConnectorRequirementUpdated>,
        IHandle<ConnectorRequirementDeleted>,
        IHandle<ConnectorRequirementsDeleted>
    {
        private readonly ILogger<ConnectorRequirementHandler> _logger;
        /// <summary>
        /// Lets each incoming message get a fresh scope and fresh scoped services, instead of
        /// holding one service instance for the handler's lifetime.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IMapper _mapper;

        public ConnectorRequirementHandler(ILogger<ConnectorRequirementHandler> logger, IServiceScopeFactory serviceScopeFactory, ISimpleServiceBus simpleServiceBus, IMapper mapper) : base(simpleServiceBus)
        {
            // A missing dependency fails at construction with ArgumentNullException rather than
            // later, in the middle of handling a message.
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _serviceScopeFactory = serviceScopeFactory ?? throw new System.ArgumentNullException(nameof(serviceScopeFactory));
            _mapper = mapper ?? throw new System.ArgumentNullException(nameof(mapper));
        }

        public async Task Handle(ConnectorRequirementCreated message)
        {
            _logger.LogInformation($"Received {nameof(ConnectorRequirementCreated)} event: {message}");

            var requirement = _mapper.Map<CreateRequirement>(message);

            // The scope is disposed when the method returns, along with any disposable scoped
            // services resolved from it.
            using var scope = _serviceScopeFactory.CreateScope();
            var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();
            await requirementService.CreateAsync(requirement);
        }

        public async Task Handle(ConnectorRequirementDeleted message)
        {
            _logger.LogInformation($"Received {nameof(ConnectorRequirementDeleted)} event: {message}");

            var requirement = _mapper.Map<UnlinkRequirement>(message);

            using var scope = _serviceScopeFactory.CreateScope();
            var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();

            // Only a not-found error is absorbed and logged as a warning, so a delete for a
            // requirement that is already gone completes without failing; any other exception
            // still propagates to the caller.
            try
            {
                await requirementService.UnlinkAsync(requirement);
            }
            catch(CustomNotFoundException e)
            {
                _logger.LogWarning($"Error when processing: {message}, Exception: {e}");
            }
        }

        public async Task Handle(ConnectorRequirementsDeleted message)
        {
            _logger.LogInformation($"Received {nameof(ConnectorRequirementsDeleted)} event: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();
            // Unlike the single delete, no not-found error is caught here, so any exception from
            // the batch unlink reaches the caller.
            await requirementService.UnlinkBatchAsync(message.Ids);
        }

        public async Task Handle(ConnectorRequirementUpdated message)
        {
            _logger.LogInformation($"Received {nameof(ConnectorRequirementUpdated)} event: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();

            // The existence check chooses between two commands built from the same message:
            // UpdateRequirement when the id is found, CreateRequirement when it is not. An update
            // for a requirement never seen before is therefore still stored.
            var requirementExists = await requirementService.CheckIfExistsAsync(message.Id);

            if(requirementExists)
            {
                var requirement = _mapper.Map<UpdateRequirement>(message);
                await requirementService.UpdateAsync(requirement);
            }
            else
            {
                var requirement = _mapper.Map<CreateRequirement>(message);
                await requirementService.CreateAsync(requirement);
            }
        }
    }
}
