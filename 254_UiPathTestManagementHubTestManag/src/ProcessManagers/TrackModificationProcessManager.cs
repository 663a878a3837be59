/*
 * Records modifications of test cases, test sets and requirements by routing each
 * TrackModification command to the service for its object type. Commands are ignored while the
 * current operation context is a project migration. Otherwise the command is logged, a
 * dependency-injection scope is opened for that command, and the service chosen by ObjectType is
 * resolved from the scope and awaited. The logger, scope factory and context accessor are set
 * together in the constructor. Subscription is started and stopped through ISubscriberRegistrar,
 * which calls the base class.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.ProcessManagers
{
    public class TrackModificationProcessManager : BaseProcessManager, ISubscriberRegistrar, ICommandHandler<TrackModification>
    {
        private readonly ILogger<TrackModificationProcessManager> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IOperationContextAccessor _operationContextAccessor;

        public TrackModificationProcessManager(
            ILogger<TrackModificationProcessManager> logger,
            IServiceScopeFactory serviceScopeFactory,
            IOperationContextAccessor operationContextAccessor,
            ISimpleServiceBus simpleServiceBus)
            : base(simpleServiceBus) =>
            (_logger, _serviceScopeFactory, _operationContextAccessor) = (logger, serviceScopeFactory, operationContextAccessor);

        public async Task Handle(TrackModification command)
        {
            // The migration check runs before logging and scope creation, so a command handled
            // during a project migration leaves no log entry and resolves no service.
            if (_operationContextAccessor.OperationContext.IsProjectMigrationContext)
            {
                return;
            }

            _logger.LogInformation("Received {EventName} event: {Command}", nameof(TrackModification), command.ToString());
            
            using var scope = _serviceScopeFactory.CreateScope();
            
            // An ObjectType other than these three matches no case, so the command is dropped
            // without any service being called, although the scope has already been opened and is
            // still disposed.
            switch (command.ObjectType)
            {
                case Common.Enums.ObjectType.TestCase:
                    // Each branch resolves only the service for its own object type, so the other
                    // two services are not constructed for this command.
                    var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
                    await testCaseService.TrackModificationAsync(command);
                    break;
                
                case Common.Enums.ObjectType.TestSet:
                    var testSetService = scope.ServiceProvider.GetRequiredService<ITestSetService>();
                    await testSetService.TrackModificationAsync(command);
                    break;
                
                case Common.Enums.ObjectType.Requirement:
                    var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();
                    await requirementService.TrackModificationAsync(command);
                    break;
            }
        }

        void ISubscriberRegistrar.StartSubscribing()
            => base.StartSubscribing();

        void ISubscriberRegistrar.StopSubscribing()
            => base.StopSubscribing();
    }
}
