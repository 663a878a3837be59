/*
 * Serialises a popup menu description, nested menu items included, to a JSON string using
 * Json.NET's default settings.
 */
#region

using Newtonsoft.Json;
using UiPath.Automation.Plugin.Workflow.Satellite.Models;

#endregion

namespace UiPath.AutomationGateway.Helper.Utils
{
    // ReSharper disable once InconsistentNaming
    public static class PopupMenuDescriptionExtensionMethods
    {
        public static string GetRawDescription(this PopupMenuDescription description)
        {
            return JsonConvert.SerializeObject(description);
        }
    }
}
