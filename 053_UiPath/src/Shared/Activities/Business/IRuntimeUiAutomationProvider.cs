/*
 * Returns UI automation info as a string-keyed dictionary of objects.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Activities.Business
{
    internal interface IRuntimeUiAutomationProvider
    {
        Dictionary<string, object> GetInfo();
    }
}
