/*
 * Stores and retrieves an ArgumentSettingAttribute, keyed by property name.
 */
namespace UiPath.Shared.Contracts;

internal interface IDynamicArgumentSettings
{
    ArgumentSettingAttribute Get(string propertyName);

    void Set(string propertyName, ArgumentSettingAttribute attribute);
}
