using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.AISolutions.Services;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.AISolutions.Handlers;

/// <summary>
/// Takes the request to generate test cases for a requirement off the bus and queues the
/// generation, resolving the activity service from a fresh scope per message.
/// </summary>
public class GenerateTestCasesMessageHandler : BaseEventHandler,
    IHandle<GenerateTestCasesForRequirement>,
    ISubscriberRegistrar
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public GenerateTestCasesMessageHandler(ISimpleServiceBus simpleServiceBus, IServiceScopeFactory serviceScopeFactory)
        : base(simpleServiceBus)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task Handle(GenerateTestCasesForRequirement message)
    {
        using var serviceScope = _serviceScopeFactory.CreateScope();
        var service = serviceScope.ServiceProvider.GetRequiredService<ILlmActivityService>();

        await service.EnqueueGenerateTestCasesTaskAsync(message);
    }
}
