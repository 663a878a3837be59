/*
 * Declares a single method that returns a string-keyed dictionary of runtime UI automation
 * information.
 */
using System.Collections.Generic;

namespace UiPath.Shared.Activities.Business;

internal interface IRuntimeUiAutomationProvider
{
    Dictionary<string, object> GetInfo();
}
