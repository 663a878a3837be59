/*
 * Handles UpdateTestCaseAutomationNames commands received through the simple service bus by
 * passing them, unchanged, to the test case service. The bus is passed to the base process
 * manager, and the explicit ISubscriberRegistrar members forward start and stop to the base
 * subscription methods. Each command is logged, then processed in a dependency-injection scope
 * created for it alone.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using System;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.TestManagement.ProcessManagers;

public class TestCaseAutomationProcessManager : BaseProcessManager, ISubscriberRegistrar,
                                                ICommandHandler<UpdateTestCaseAutomationNames>
{
    private readonly ILogger<TestCaseAutomationProcessManager> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ISimpleServiceBus _simpleServiceBus;

    public TestCaseAutomationProcessManager(
        ILogger<TestCaseAutomationProcessManager> logger,
        IServiceScopeFactory serviceScopeFactory,
        ISimpleServiceBus simpleServiceBus)
        :
        base(simpleServiceBus)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
    }

    public async Task Handle(UpdateTestCaseAutomationNames message)
    {
        _logger.LogInformation($"Handling command {nameof(UpdateTestCaseAutomationNames)}: {message}");

        // The scope and the scoped test case service inside it live for this one command and are
        // disposed after the awaited update, so no scoped state carries over between messages.
        using var scope = _serviceScopeFactory.CreateScope();
        var testCaseService = scope.ServiceProvider.GetRequiredService<ITestCaseService>();
        await testCaseService.UpdateTestCaseAutomationNamesAsync(message);
    }
    
    void ISubscriberRegistrar.StartSubscribing() => base.StartSubscribing();
    void ISubscriberRegistrar.StopSubscribing() => base.StopSubscribing();
}
