/*
 * Emits the Formio JSON for a numeric input with the given label and key; a read-only value of
 * true gives "disabled":true.
 */
using UiPath.Form.ActivityLibrary.FormComponent;

namespace UiPath.Form.Host.Library.FormComponent.Formio
{
    internal class NumberComponent : FormComponentBase
    {
        public override string GetSchema(System.Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            var schemaJson = "{\"label\":\"" + label + "\",\"disabled\":" + isReadOnly.ToString()?.ToLower() + ",\"tableView\":true,\"type\":\"number\",\"input\":true,\"key\":\"" + key + "\"}";
            return schemaJson;
        }
    }
}
