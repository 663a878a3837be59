/*
 * Setting scopes; SetSetting picks Tenant whenever a tenant id is given.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

public enum SettingScope
{
    Global = 1,
    Tenant = 2
}
