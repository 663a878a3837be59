/*
 * Builds the Formio JSON for a checkbox bound to a field, with the given label and key, and
 * disabled when the read-only flag is set.
 */
using UiPath.Form.ActivityLibrary.FormComponent;

namespace UiPath.Form.Host.Library.FormComponent.Formio
{
    internal class CheckboxComponent : FormComponentBase
    {
        public override string GetSchema(System.Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            // bool.ToString gives "True" or "False", so ToLower turns it into the JSON literal
            // true or false.
            var schemaJson = "{\"label\":\"" + label + "\",\"shortcut\":\"\",\"disabled\":" + isReadOnly.ToString()?.ToLower() + ",\"tableView\":true,\"type\":\"checkbox\",\"key\":\"" + key + "\"}";
            return schemaJson;
        }
    }
}
