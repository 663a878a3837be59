/*
 * Value-object form of the notification modes, built on EnumValueObject, with InApp and Email as
 * shared static instances keyed by the strings "InApp" and "Email".
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.SharedKernel.ValueObjects;

namespace Notification.Common.Domain.ValueObjects;

[ExcludeFromCodeCoverage]
public class NotificationMode : EnumValueObject<NotificationMode>
{
    /// <summary>
    /// The protected parameterless constructor lets subclasses create instances without a key.
    /// </summary>
    protected NotificationMode()
    {
    }

    public NotificationMode(string key) : base(key)
    {
    }

    public static readonly NotificationMode InApp = new NotificationMode("InApp");
    public static readonly NotificationMode Email = new NotificationMode("Email");
}
