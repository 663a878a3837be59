/*
 * Emits the Formio JSON for a single-line text field with the given label and key, disabled when
 * read-only; the type, depth and extra options go unused.
 */
using UiPath.Form.ActivityLibrary.FormComponent;

namespace UiPath.Form.Host.Library.FormComponent.Formio
{
    internal class TextComponent : FormComponentBase
    {
        public override string GetSchema(System.Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            var schemaJson = "{\"label\":\""+label+ "\",\"disabled\":" + isReadOnly.ToString()?.ToLower() + ",\"tableView\":true,\"type\":\"textfield\",\"key\":\"" + key + "\"}";
            return schemaJson;
        }
    }
}
