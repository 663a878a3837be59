using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ImpactAnalysis.Abstractions.Events;
using UiPath.TestManagementHub.Sap.ImpactAnalysis;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P085;

public class SapChangeImpactPayloadHandlerTests
{
    private sealed class LabelsReceiver : ICommandHandler<CreateTestCaseLabels>
    {
        public readonly List<CreateTestCaseLabels> Received = new();
        public Task Handle(CreateTestCaseLabels message) { Received.Add(message); return Task.CompletedTask; }
    }

    // Wired as the web host does: one bus, the operation context accessor, the handler registered
    // by AddImpactAnalysis and started by the hosted service.
    private static async Task<(ISimpleServiceBus Bus, LabelsReceiver Receiver, IOperationContextAccessor Context)> StartAsync()
    {
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<ISimpleServiceBus>(SimpleServiceBusImpl.CreateSimpleServiceBus());
        services.AddSingleton<IOperationContextAccessor, OperationContextAccessor>();
        services.AddSingleton(Options.Create(new ChangeImpactAnalysisConfiguration()));
        services.AddSingleton<HandlerRegistrationHostedService>();
        services.AddImpactAnalysis();
        var provider = services.BuildServiceProvider();
        await provider.GetRequiredService<HandlerRegistrationHostedService>().StartAsync(CancellationToken.None);

        var bus = provider.GetRequiredService<ISimpleServiceBus>();
        var receiver = new LabelsReceiver();
        bus.Subscribe<CreateTestCaseLabels>(receiver);
        return (bus, receiver, provider.GetRequiredService<IOperationContextAccessor>());
    }

    [Fact]
    public async Task Payload_event_sends_prefixed_labels_of_matching_trigger_records()
    {
        var (bus, receiver, context) = await StartAsync();
        var testCaseId = Guid.NewGuid();
        var projectId = Guid.NewGuid();
        var operation = context.OperationContext;
        const string payload = @"{""data"":[
            {""triggerType"":""sapsessiontrigger"",""args"":{""SapTransaction"":""VA01"",""sapprogram"":""ZREP"",""other"":""x""}},
            {""triggerType"":""SapSessionTrigger"",""args"":{""saptransaction"":""VA01""}},
            {""triggerType"":""ManualTrigger"",""args"":{""saptransaction"":""MM01""}}]}";

        await bus.Publish(new SapChangeImpactPayload { TestCaseId = testCaseId, ProjectId = projectId, Payload = payload });

        var command = Assert.Single(receiver.Received);
        Assert.Equal(new[] { "TRAN:VA01", "PROG:ZREP" }, command.Labels);
        Assert.Equal(testCaseId, command.TestCaseId);
        Assert.Equal(projectId, command.ProjectId);
        Assert.False(command.SystemLabel);
        Assert.Equal(operation.CorrelationId, command.CorrelationId);
    }

    [Fact]
    public async Task Unreadable_payload_or_no_match_sends_nothing()
    {
        var (bus, receiver, _) = await StartAsync();

        await bus.Publish(new SapChangeImpactPayload { TestCaseId = Guid.NewGuid(), Payload = "not json" });
        await bus.Publish(new SapChangeImpactPayload { TestCaseId = Guid.NewGuid(), Payload = @"{""data"":[{""triggerType"":""ManualTrigger"",""args"":{""saptransaction"":""MM01""}}]}" });

        Assert.Empty(receiver.Received);
    }
}
