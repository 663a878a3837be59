/*
 * Declares one method that returns a dictionary of named object values.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Activities.Business
{
    internal interface IRuntimeUiAutomationProvider
    {
        Dictionary<string, object> GetInfo();
    }
}
