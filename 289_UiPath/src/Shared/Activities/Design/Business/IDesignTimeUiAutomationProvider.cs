/*
 * Defines a contract that returns a dictionary of named information values for a designer
 * ModelItem.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;

namespace UiPath.Shared.Activities.Design.Business
{
    internal interface IDesignTimeUiAutomationProvider
    {
        Dictionary<string, object> GetInfo(ModelItem modelItem);
    }
}
