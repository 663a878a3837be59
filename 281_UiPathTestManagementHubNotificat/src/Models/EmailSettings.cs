/*
 * Holds the mail server, sign-in and sender details as a core setting, with a switch that turns
 * email notifications on or off.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

namespace UiPath.TestManagementHub.Notification.Abstractions.Models;

public sealed class EmailSettings : CoreSettingBase
{
    public bool NotificationsEnabled { get; set; }

    public string Host { get; set; }

    /// <summary>
    /// Nullable, so an unset port stays null rather than 0.
    /// </summary>
    public int? Port { get; set; }

    public string UserName { get; set; }

    [EncryptedSetting]
    public string Password { get; set; }

    public string Domain { get; set; }

    public string FromAddress { get; set; }

    public string FromDisplayName { get; set; }

    /// <summary>
    /// Allows these settings at tenant and global scope only.
    /// </summary>
    public override SettingScope[] GetAllowedScopes()
    {
        return [SettingScope.Tenant, SettingScope.Global];
    }

    public override bool IsReadOnly => false;

}
