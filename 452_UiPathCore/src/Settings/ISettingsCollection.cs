/*
 * Lets callers test whether a named setting exists and list all setting names.
 */
using System.Collections.Generic;

namespace UiPath.Core.Settings
{
    public interface ISettingsCollection
    {
        bool Contains(string name);

        IEnumerable<string> GetKeys();
    }
}
