/*
 * Gets and sets argument setting attributes by property name.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Shared.Contracts
{
    internal interface IDynamicArgumentSettings
    {
        ArgumentSettingAttribute Get(string propertyName);
        void Set(string propertyName, ArgumentSettingAttribute attribute);
    }
}
