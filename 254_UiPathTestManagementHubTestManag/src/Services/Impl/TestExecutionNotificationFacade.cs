/*
 * Turns a test execution notification request into a SendNotification command on the service bus,
 * but only for executions that ended as finished or cancelled. The public entry point filters the
 * message, then builds the message parameters and topic. It opens a scoped operation context,
 * loads it with the message's tenant, project and correlation, and fills in the user identity and
 * a redirection link before sending. Failures during the lookups or the send are logged and not
 * rethrown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.SimpleServiceBus;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Extensions;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class TestExecutionNotificationFacade : BaseNotificationFacade<CreateTestExecutionNotification>, ITestExecutionNotificationFacade
{
    private readonly ISimpleServiceBus _serviceBus;
    private readonly IUserService _userService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IProjectService _projectService;
    private readonly ILogger<TestExecutionNotificationFacade> _logger;
    /// <summary>
    /// These two statuses are the only ones that pass the status check, and they are also the only
    /// cases GetTopicName maps.
    /// </summary>
    private readonly TestExecutionStatus[] _validExecutionStatusForNotification = [TestExecutionStatus.Cancelled, TestExecutionStatus.Finished];

    public TestExecutionNotificationFacade(ISimpleServiceBus serviceBus,
                                           IServiceScopeFactory serviceScopeFactory,
                                           IUserService userService,
                                           IOperationContextAccessor operationContextAccessor,
                                           IProjectService projectService,
                                           ILogger<TestExecutionNotificationFacade> logger) : base(serviceScopeFactory)
    {
        _serviceBus = serviceBus;
        _userService = userService;
        _operationContextAccessor = operationContextAccessor;
        _projectService = projectService;
        _logger = logger;
    }

    public override async Task CreateAndPublishNotificationAsync(CreateTestExecutionNotification message)
    {
        // The method stops without sending anything when the user id is null or empty, the status
        // is not Cancelled or Finished, or the base criteria fail.
        if(!VerifyTestExecutionNotificationCriteria(message))
        {
            return;
        }

        // The timestamp uses month-day-year order with a 24-hour clock, followed by an AM/PM
        // designator and a literal "(UTC)" suffix.
        var notificationMessage = new Dictionary<string, string>
        {
            { "testExecutionName", message.Name.ToString() },
            { "timestamp", $"{message.ExecutionFinished.Value:MM-dd-yyyy HH:mm:ss tt} (UTC)" }
        };

        var cmd = new SendNotification()
        {
            TopicName = GetTopicName(message.Status),
            MessageParam = notificationMessage,
            TenantId = message.TenantId,
        };

        // The using declaration keeps this scope until the method returns, so the tenant and user
        // changes below are made inside it.
        using var _ = _operationContextAccessor.SetScoped();

        await ApplyOperationContextScopeWithTenantAsync(message);

        // If any lookup throws, the error is logged and the command is not sent.
        try {
            await PopulateDataAsync(cmd, message);

            await _serviceBus.Send(cmd);
        } catch(Exception e) {
            _logger.LogError(e, "Error occured while fetching user or forming redirection url");
        }
    }

    protected async Task PopulateDataAsync(SendNotification cmd, CreateTestExecutionNotification message)
    {
        // The cast relies on UserId having passed the null-or-empty check in the criteria.
        var user = await _userService.GetUserByIdAsync((Guid)message.UserId);
        if (user != null)
        {
            // When no user is found, the context keeps its existing identity provider id.
            _operationContextAccessor.OperationContext.UserContext.IdentityProviderId = (Guid)user.IdentityProviderId;
        }

        // The context is attached after the identity update, so the command carries the user's
        // identity provider.
        cmd.WithOperationContext(_operationContextAccessor.OperationContext);

        var project = await _projectService.GetByIdAsync(message.ProjectId);
        var prefix = project.ProjectPrefix;
        // For example, the prefix "ABC" gives the relative path "/ABC/testexecution/" followed by
        // the execution id, which FetchRedirectUrl then turns into the link.
        cmd.RedirectionUrl = FetchRedirectUrl($"/{prefix}/testexecution/{message.Id}");
    }
    
    private bool VerifyTestExecutionNotificationCriteria(CreateTestExecutionNotification message)
    {
        return !message.UserId.IsNullOrEmpty()
               && VerifyExecutationStatus(message.Status)
               && VerifyNotificationCriteria();
    }

    private bool VerifyExecutationStatus(TestExecutionStatus status)
    {
        return _validExecutionStatusForNotification.Any(x => x == status);
    }

    /// <summary>
    /// The switch has no default arm. It is only reached after the status check, so only these two
    /// statuses arrive here.
    /// </summary>
    private string GetTopicName(TestExecutionStatus status) => status switch
    {
        TestExecutionStatus.Finished => "TestExecution.Finished",
        TestExecutionStatus.Cancelled => "TestExecution.Cancelled"
    };

    /// <summary>
    /// Gives the operation scope the message's tenant, project and correlation, so that the user and
    /// project lookups run for that tenant.
    /// </summary>
    private Task ApplyOperationContextScopeWithTenantAsync(CreateTestExecutionNotification message)
    {
        // The work is synchronous, and the method returns an already completed task.
        _operationContextAccessor.OperationContext
            .WithTenantId(message.TenantId)
            .WithProject(message.ProjectId)
            .WithCorrelationId(message.CorrelationId);
        return Task.CompletedTask;
    }
}
