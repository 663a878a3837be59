/*
 * Contract that returns a dictionary of named values for a workflow model item, used for
 * design-time UI automation.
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
