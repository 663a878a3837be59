/*
 * Routes two import commands for test case logs from the simple service bus to the test case log
 * service, with one handler per command type. The bus goes to the base process manager, and the
 * explicit ISubscriberRegistrar members forward start and stop to its subscription methods. Both
 * handlers follow the same steps: log the command, open a dependency-injection scope, resolve the
 * service and await the call. The scope is disposed afterwards.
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

public class TestCaseLogProcessManager : BaseProcessManager, ISubscriberRegistrar,
                                        ICommandHandler<CreateTestCaseLogFromImport>,
                                        ICommandHandler<UpdateTestCaseLogFromImport>
{
    private readonly ILogger<TestCaseLogProcessManager> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ISimpleServiceBus _simpleServiceBus;

    public TestCaseLogProcessManager(
        ILogger<TestCaseLogProcessManager> logger,
        IServiceScopeFactory serviceScopeFactory,
        ISimpleServiceBus simpleServiceBus)
        :
        base(simpleServiceBus)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
    }

    /// <summary>
    /// A create command is sent to CreateOrUpdateFromImportAsync, so the service, not this handler,
    /// decides whether a new log is made or an existing one is changed.
    /// </summary>
    public async Task Handle(CreateTestCaseLogFromImport message)
    {
        _logger.LogInformation($"Handling command {nameof(CreateTestCaseLogFromImport)}: {message}");

        using var scope = _serviceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ITestCaseLogService>();
        await service.CreateOrUpdateFromImportAsync(message);
    }
    /// <summary>
    /// Unlike the create handler, an update command calls only UpdateFromImportAsync.
    /// </summary>
    public async Task Handle(UpdateTestCaseLogFromImport message)
    {
        _logger.LogInformation($"Handling command {nameof(UpdateTestCaseLogFromImport)}: {message}");

        using var scope = _serviceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ITestCaseLogService>();
        await service.UpdateFromImportAsync(message);
    }
    void ISubscriberRegistrar.StartSubscribing() => base.StartSubscribing();
    void ISubscriberRegistrar.StopSubscribing() => base.StopSubscribing();
}
