/*
 * Error texts for an invalid tenant, publisher or topic id. The protected constructor blocks
 * direct instantiation but still allows subclassing.
 */
using System.Diagnostics.CodeAnalysis;

namespace Notification.Common.Domain.Constants;

[ExcludeFromCodeCoverage]
public class MessageConstants
{
    public const string InvalidTenantId = "Invalid tenant Id.";
    public const string InvalidPublisherId = "Invalid publisher Id.";
    public const string InvalidTopicId = "Invalid topic Id.";

    protected MessageConstants()
    {
    }
}
