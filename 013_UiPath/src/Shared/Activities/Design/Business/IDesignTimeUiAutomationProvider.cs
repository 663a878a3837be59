/*
 * Declares a lookup that returns a string-keyed info dictionary for a ModelItem.
 */
using System.Activities.Presentation.Model;

namespace UiPath.Shared.Activities.Design.Business
{
    internal interface IDesignTimeUiAutomationProvider
    {
        Dictionary<string, object> GetInfo(ModelItem modelItem);
    }
}
