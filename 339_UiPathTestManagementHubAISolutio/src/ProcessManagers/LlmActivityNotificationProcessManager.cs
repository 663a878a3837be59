/*
 * Handles LlmTestCasesGenerationNotification commands by passing each one to the notification
 * facade, which creates and publishes the notification, resolving the facade inside a new
 * dependency injection scope for every message.
 */
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.AISolutions.Abstractions.Commands;
using UiPath.TestManagementHub.AISolutions.Services;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;

namespace UiPath.TestManagementHub.AISolutions.ProcessManagers;

public class LlmActivityNotificationProcessManager : BaseProcessManager,
    ICommandHandler<LlmTestCasesGenerationNotification>,
    ISubscriberRegistrar
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public LlmActivityNotificationProcessManager(
        ISimpleServiceBus simpleServiceBus,
        IServiceScopeFactory serviceScopeFactory) : base(simpleServiceBus)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task Handle(LlmTestCasesGenerationNotification message)
    {
        // Each message gets fresh instances of the facade and its scoped dependencies, disposed
        // when Handle finishes.
        using var serviceScope = _serviceScopeFactory.CreateScope();

        var serviceProvider = serviceScope.ServiceProvider;
        // GetRequiredService throws if the facade is not registered, so the exception surfaces
        // from Handle.
        var service = serviceProvider.GetRequiredService<ILlmActivityNotificationFacade>();

        await service.CreateAndPublishNotificationAsync(message);
    }
}
