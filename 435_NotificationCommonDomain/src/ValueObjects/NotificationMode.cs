/*
 * Value-object form of delivery modes, keyed by a string. Only InApp and Email are predefined, and
 * the public constructor can build an instance for any other key.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.SharedKernel.ValueObjects;

namespace Notification.Common.Domain.ValueObjects;

[ExcludeFromCodeCoverage]
public class NotificationMode : EnumValueObject<NotificationMode>
{
    public static readonly NotificationMode InApp = new NotificationMode("InApp");
    public static readonly NotificationMode Email = new NotificationMode("Email");
    protected NotificationMode()
    {
    }

    public NotificationMode(string key) : base(key)
    {
    }
}
