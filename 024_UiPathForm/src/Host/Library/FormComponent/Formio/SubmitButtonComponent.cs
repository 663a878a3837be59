/*
 * Emits a Formio button that disables itself while the form is invalid.
 */
using UiPath.Form.ActivityLibrary.FormComponent;

namespace UiPath.Form.Host.Library.FormComponent.Formio
{
    internal class SubmitButtonComponent : FormComponentBase
    {
        /// <summary>
        /// Here the boolean slot means always-enabled, not read-only. additionalParams has no
        /// default and its Theme is read, so a null argument throws NullReferenceException.
        /// </summary>
        public override string GetSchema(System.Type type, string label, string key, bool isAlwaysEnabled, int depth, FormComponentOptions additionalParams)
        {
            var isAlwaysEnabledString = isAlwaysEnabled ? "true" : "false";
            var schemaJson = "{\"type\":\"button\",\"label\":\"" + label + "\",\"key\":\"" + key + "\",\"disableOnInvalid\":true,\"theme\":\"" + additionalParams.Theme + "\",\"input\":true,\"alwaysEnabled\":" + isAlwaysEnabledString + ",\"tableView\":true}";
            return schemaJson;
        }
    }
}
