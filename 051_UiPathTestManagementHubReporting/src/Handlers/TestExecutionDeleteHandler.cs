/*
 * Reacts to TestExecutionDeleted bus events. It builds a DeleteExecutionResult command from the
 * event's correlation and execution ids and passes it to an IResultWriter resolved in a new
 * service scope for each message.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Reporting.Handlers;

public class TestExecutionDeleteHandler : BaseEventHandler, IHandle<TestExecutionDeleted>
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    
    public TestExecutionDeleteHandler(
        IServiceScopeFactory serviceScopeFactory,
        ISimpleServiceBus simpleServiceBus
    ) : base(simpleServiceBus)
    {
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    public async Task Handle(TestExecutionDeleted message)
    {
        // Copying the event's CorrelationId onto the command keeps the deletion traceable to the
        // message that caused it.
        var deleteExecutionResult = new DeleteExecutionResult
        {
            CorrelationId = message.CorrelationId,
            TestExecutionId = message.Id
        };
            
        // A scope per message gives scoped registrations a fresh instance and disposes them when
        // Handle returns, after the awaited delete has finished.
        using var scope = _serviceScopeFactory.CreateScope();
        var resultWriter = scope.ServiceProvider.GetRequiredService<IResultWriter>();
        await resultWriter.DeleteExecutionResultAsync(deleteExecutionResult);
    }
}
