/*
 * Handles CreateTestExecutionNotification commands from the simple service bus by passing each one
 * to the test execution notification facade, which both creates and publishes the notification.
 * The bus goes to the base process manager, and the explicit ISubscriberRegistrar members forward
 * start and stop to its subscription methods.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Services;
using System;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.TestManagement.ProcessManagers;

public class TestExecutionNotificationProcessManager : BaseProcessManager, ISubscriberRegistrar,
                                                       ICommandHandler<CreateTestExecutionNotification>
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public TestExecutionNotificationProcessManager(
        ISimpleServiceBus simpleServiceBus,
    IServiceScopeFactory serviceScopeFactory)
        : base(simpleServiceBus)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    /// <summary>
    /// No logging is done here. The facade is resolved from a per-command scope that is disposed
    /// once the awaited call ends.
    /// </summary>
    public async Task Handle(CreateTestExecutionNotification message)
    {
        using IServiceScope serviceScope = _serviceScopeFactory.CreateScope();
        IServiceProvider serviceProvider = serviceScope.ServiceProvider;
        ITestExecutionNotificationFacade service = serviceProvider.GetRequiredService<ITestExecutionNotificationFacade>();
        await service.CreateAndPublishNotificationAsync(message);
    }

    void ISubscriberRegistrar.StartSubscribing() => base.StartSubscribing();
    void ISubscriberRegistrar.StopSubscribing() => base.StopSubscribing();
}
