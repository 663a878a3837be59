/*
 * Applies UpdateAssignedTestCasesOnTestSet commands by passing each one to
 * ITestSetService.UpdateAssignedTestCasesAsync inside a new dependency-injection scope created for
 * that command. The scope factory is the only state this class keeps. Subscription on the bus
 * handed to the base class is started and stopped through ISubscriberRegistrar.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.TestManagement.ProcessManagers
{
    public class TestSetTestCaseProcessManager : BaseProcessManager, ISubscriberRegistrar, ICommandHandler<UpdateAssignedTestCasesOnTestSet>
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public TestSetTestCaseProcessManager(ISimpleServiceBus simpleServiceBus, IServiceScopeFactory serviceScopeFactory)
            : base(simpleServiceBus) =>
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));

        public async Task Handle(UpdateAssignedTestCasesOnTestSet command)
        {
            // The scope, together with any scoped services resolved from it, is disposed only
            // after the awaited update completes.
            using var scope = _serviceScopeFactory.CreateScope();
            var testSetService = scope.ServiceProvider.GetService<ITestSetService>();

            await testSetService.UpdateAssignedTestCasesAsync(command);
        }

        void ISubscriberRegistrar.StartSubscribing()
            => base.StartSubscribing();

        void ISubscriberRegistrar.StopSubscribing()
            => base.StopSubscribing();
    }
}
