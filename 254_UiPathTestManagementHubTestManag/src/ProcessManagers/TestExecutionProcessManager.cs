/*
 * Handles five test-execution command types by forwarding each one to the matching method of
 * ITestExecutionFacade. Every handler logs the command, opens a fresh dependency-injection scope,
 * resolves the facade from that scope and awaits the facade call. Because each command gets its
 * own scope, scoped services live for one message only. The logger, scope factory and bus are kept
 * for the object's lifetime. Subscription on the bus given to the base class is started and
 * stopped through ISubscriberRegistrar.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Services;

namespace UiPath.TestManagementHub.TestManagement.ProcessManagers
{
    public class TestExecutionProcessManager : BaseProcessManager, ISubscriberRegistrar, 
        ICommandHandler<CreateTestExecution>,
        ICommandHandler<CreateTestExecutionFromImport>,
        ICommandHandler<UpdateTestExecutionFromImport>,
        ICommandHandler<FinishTestExecution>,
        ICommandHandler<FinishTestReExecution>
    {
        private readonly ILogger _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ISimpleServiceBus _simpleServiceBus;

        /// <summary>
        /// Each argument is checked for null, so a null dependency fails here with
        /// ArgumentNullException rather than when the first command is handled.
        /// </summary>
        public TestExecutionProcessManager(ILogger<TestExecutionProcessManager> logger, IServiceScopeFactory serviceScopeFactory,
                ISimpleServiceBus simpleServiceBus)
            : base(simpleServiceBus)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
            _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
        }

        public async Task Handle(CreateTestExecution message)
        {
            _logger.LogInformation($"Handling command {nameof(CreateTestExecution)}: {message}");

            // The using declaration disposes the scope only when the method exits, which is after
            // the awaited facade call has finished, so the facade stays usable for the whole call.
            using var scope = _serviceScopeFactory.CreateScope();
            // GetRequiredService throws if ITestExecutionFacade has no registration, so the
            // command fails rather than being skipped.
            var testExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestExecutionFacade>();

            await testExecutionFacade.CreateTestExecutionAsync(message);
        }

        public async Task Handle(CreateTestExecutionFromImport message)
        {
            _logger.LogInformation($"Handling command {nameof(CreateTestExecutionFromImport)}: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var testExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestExecutionFacade>();

            await testExecutionFacade.CreateTestExecutionFromImportAsync(message);
        }

        public async Task Handle(UpdateTestExecutionFromImport message)
        {
            _logger.LogInformation($"Handling command {nameof(UpdateTestExecutionFromImport)}: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var testExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestExecutionFacade>();

            await testExecutionFacade.UpdateTestExecutionFromImportAsync(message);
        }
        
        public async Task Handle(FinishTestExecution message)
        {
            _logger.LogInformation($"Handling command {nameof(FinishTestExecution)}: {message}");

            using var scope = _serviceScopeFactory.CreateScope();
            var testExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestExecutionFacade>();

            await testExecutionFacade.FinishTestExecutionAsync(message);
        }
        
        public async Task Handle(FinishTestReExecution message)
        {
            // Unlike the other handlers, this one passes the command name and message as
            // structured logging arguments instead of an interpolated string, so they are kept as
            // separate properties of the log entry.
            _logger.LogInformation("Handling command {FinishTestReExecution}: {message}", nameof(FinishTestReExecution), message);

            using var scope = _serviceScopeFactory.CreateScope();
            var testExecutionFacade = scope.ServiceProvider.GetRequiredService<ITestExecutionFacade>();

            await testExecutionFacade.FinishTestReExecutionAsync(message);
        }

        /// <summary>
        /// These explicit interface members route ISubscriberRegistrar calls to the base class's
        /// subscription start and stop.
        /// </summary>
        void ISubscriberRegistrar.StartSubscribing()
            => base.StartSubscribing();

        void ISubscriberRegistrar.StopSubscribing()
            => base.StopSubscribing();
    }
}
