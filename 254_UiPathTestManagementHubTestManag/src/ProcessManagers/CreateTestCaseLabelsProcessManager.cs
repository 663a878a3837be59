/*
 * Turns CreateTestCaseLabels commands arriving over the simple service bus into one batch label
 * creation on the object label service. The base process manager receives the bus, and the
 * explicit ISubscriberRegistrar members forward start and stop to it. Each command gets its own
 * dependency-injection scope, and both the label service and the AutoMapper instance are resolved
 * from that scope.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Services;

namespace UiPath.TestManagementHub.TestManagement.ProcessManagers;

public class CreateTestCaseLabelsProcessManager : BaseProcessManager, ISubscriberRegistrar,
                                                  ICommandHandler<CreateTestCaseLabels>
{
    private readonly ILogger<CreateTestCaseLabelsProcessManager> _logger;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public CreateTestCaseLabelsProcessManager(ILogger<CreateTestCaseLabelsProcessManager> logger,
        IServiceScopeFactory serviceScopeFactory,
        ISimpleServiceBus simpleServiceBus)
        : base(simpleServiceBus)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    public async Task Handle(CreateTestCaseLabels message)
    {
        _logger.LogInformation($"Received {nameof(CreateTestCaseLabels)} event: {message}");
        using var scope = _serviceScopeFactory.CreateScope();
        var objectLabelService = scope.ServiceProvider.GetRequiredService<IObjectLabelService>();
        var mapper = scope.ServiceProvider.GetRequiredService<IMapper>();

        // A null or empty label list ends handling without mapping or writing anything, so such
        // commands are logged and otherwise ignored.
        if (message.Labels != null && message.Labels.Any())
        {
            // The whole command is mapped into one CreateMultipleObjectLabels request, so all its
            // labels go through a single service call.
            var createObjectLabels = mapper.Map<CreateMultipleObjectLabels>(message);
            await objectLabelService.CreateMultipleLabelsForObjectAsync(createObjectLabels);
        }
    }

    void ISubscriberRegistrar.StartSubscribing() => base.StartSubscribing();
    void ISubscriberRegistrar.StopSubscribing() => base.StopSubscribing();
}
