/*
 * Emits a hidden Formio field that carries only a label and key; it has no disabled flag, so the
 * read-only argument is ignored.
 */
using UiPath.Form.ActivityLibrary.FormComponent;


namespace UiPath.Form.Host.Library.FormComponent.Formio
{
    internal class HiddenComponent : FormComponentBase
    {
        public override string GetSchema(System.Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams)
        {
            var schemaJson = "{\"type\":\"hidden\",\"label\":\"" + label + "\",\"key\":\"" + key + "\",\"calculateServer\":false,\"input\":true,\"tableView\":false}";
            return schemaJson;
        }
    }
}
