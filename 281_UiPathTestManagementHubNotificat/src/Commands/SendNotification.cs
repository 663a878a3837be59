/*
 * Carries one notification as a command message; WithOperationContext fills the account, tenant
 * and target user from an operation context.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.WebApiCommon;
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Notification.Abstractions.Commands;

public class SendNotification : CommandBase
{
    public string Publisher { get; set; } = "Testmanager";

    public TMNotificationPriority Priority { get; set; } = TMNotificationPriority.Medium;
    public string TopicName { get; set; }

    public Dictionary<string, string> MessageParam { get; set; }

    public string Message { get; set; }

    public Guid? TargetUser { get; set; }
    public string RedirectionUrl { get; set; }

    public string TargetUserGroup { get; set; }
    
    public Guid AccountId { get; set; }
    public Guid? TenantId { get; set; }

    public string AccountName { get; set; }

    /// <summary>
    /// Overwrites all four fields on every call, so set a different TargetUser only afterwards; a
    /// missing account key becomes Guid.Empty, and a missing user context leaves TargetUser null.
    /// </summary>
    public void WithOperationContext(OperationContext context)
    {
        AccountId = context.AccountKey ?? Guid.Empty;
        AccountName = context.AccountName;
        TenantId = context.TenantKey;
        TargetUser = context.UserContext?.IdentityProviderId;
    }
}
