/*
 * Decides whether a connection secret remains valid for at least a safety margin.
 */
using System;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Jira.Connector.Extensions;

public static class Extensions
{
    public static bool IsValid(this JiraConnectionSecretDto dto, TimeSpan? minTimeSpanToExpire = null)
    {
        var invalidDateThreshold = minTimeSpanToExpire ?? TimeSpan.FromMinutes(5);
        // The check is inclusive: at 12:00 UTC with the default margin, ValidTill 12:05 passes and
        // 12:04 fails.
        return dto.ValidTill >= DateTime.UtcNow.Add(invalidDateThreshold);
    }
}
