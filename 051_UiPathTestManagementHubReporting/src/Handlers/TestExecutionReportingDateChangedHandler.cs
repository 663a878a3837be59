/*
 * Handles TestExecutionReportingDateChanged bus events by resolving an IResultWriter in a fresh
 * service scope and passing the event to its SetReportingDate method.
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

public class TestExecutionReportingDateChangedHandler : BaseEventHandler, IHandle<TestExecutionReportingDateChanged>
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    
    public TestExecutionReportingDateChangedHandler(
        IServiceScopeFactory serviceScopeFactory,
        ISimpleServiceBus simpleServiceBus
    ) : base(simpleServiceBus)
    {
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    public async Task Handle(TestExecutionReportingDateChanged message)
    {
        // The scope lives until Handle returns, so the writer is disposed only after the awaited
        // update completes.
        using var scope = _serviceScopeFactory.CreateScope();
        var resultWriter = scope.ServiceProvider.GetRequiredService<IResultWriter>();
        // The event is passed as is, with no command built from it as the delete handler does.
        await resultWriter.SetReportingDate(message);
    }
}
