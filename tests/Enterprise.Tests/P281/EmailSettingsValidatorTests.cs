using System.Linq;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Notification.Abstractions.Models;
using UiPath.TestManagementHub.Notification.Abstractions.Validators;
using Xunit;

namespace Enterprise.Tests.P281;

public class EmailSettingsValidatorTests
{
    private static string[] Errors(EmailSettings settings) =>
        new EmailSettingsValidator().Validate(settings).Errors.Select(e => e.ErrorMessage).ToArray();

    [Fact]
    public void EnabledNotificationsNeedHostPortAndSender()
    {
        Assert.Equal(
            new[] { ErrorCodes.Validation_EmailSettings_HostCannotBeEmpty, ErrorCodes.Validation_EmailSettings_PortMustBeBetween1And65535, ErrorCodes.Validator_EmailSettings_FromAddressCannotBeEmpty },
            Errors(new EmailSettings { NotificationsEnabled = true, Port = 0 }));
        Assert.Empty(Errors(new EmailSettings { NotificationsEnabled = true, Host = "smtp.local", Port = 65535, FromAddress = "tm@local" }));
    }

    [Fact]
    public void DisabledNotificationsSkipRequiredFieldsButKeepLengthLimits()
    {
        Assert.Empty(Errors(new EmailSettings { NotificationsEnabled = false, Port = 0 }));
        Assert.Equal(new[] { ErrorCodes.Validation_EmailSettings_HostCannotBeLongerThan255Characters, ErrorCodes.Validator_EmailSettings_UsernameCannotBeLongerThan255Characters },
            Errors(new EmailSettings { Host = new string('h', 256), UserName = new string('u', 256) }));
    }
}
