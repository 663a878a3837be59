/*
 * Emits the Formio JSON for a date-and-time input with a calendar widget. Times show in the
 * viewer's timezone, in a 12-hour yyyy-MM-dd hh:mm a format with one-minute steps. The type, depth
 * and extra options are not used.
 */
using UiPath.Form.ActivityLibrary.FormComponent;

namespace UiPath.Form.Host.Library.FormComponent.Formio
{
    internal class DatetimeComponent : FormComponentBase
    {
        public override string GetSchema(System.Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            var schemaJson = "{\"label\":\""+label+ "\",\"disabled\":" + isReadOnly.ToString()?.ToLower() + ",\"tableView\":true,\"type\":\"datetime\",\"input\":true,\"key\":\"" + key + "\",\"suffix\":true,\"widget\":{\"type\":\"calendar\",\"displayInTimezone\":\"viewer\",\"language\":\"en\",\"allowInput\":true,\"mode\":\"single\",\"enableTime\":true,\"noCalendar\":false,\"format\":\"yyyy-MM-dd hh:mm a\",\"hourIncrement\":1,\"minuteIncrement\":1,\"time_24hr\":false}}";
            return schemaJson;
        }
    }
}
