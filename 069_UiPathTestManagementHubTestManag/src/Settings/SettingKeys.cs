/*
 * String names for the email and installation data setting keys.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Settings;

public static class SettingKeys
{
    public const string EmailSettings = "EmailSettings";
    public const string InstallationData = "InstallationData";
}
