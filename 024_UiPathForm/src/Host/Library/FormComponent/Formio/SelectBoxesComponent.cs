/*
 * Emits a Formio select-boxes component whose checkbox options sit to the right of their labels.
 */
using UiPath.Form.ActivityLibrary.FormComponent;


namespace UiPath.Form.Host.Library.FormComponent.Formio
{
    internal class SelectBoxesComponent : FormComponentBase
    {
        public override string GetSchema(System.Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams)
        {
            // The values list holds one option with an empty label and value, and defaultValue
            // maps that empty value to false, so the box starts unchecked.
            var schemaJson = "{\"type\":\"selectboxes\",\"optionsLabelPosition\":\"right\",\"inputType\":\"checkbox\",\"label\":\"" + label + "\",\"key\":\"" + key + "\"," + string.Format("\"disabled\":{0},", isReadOnly.ToString().ToLower()) + "\"values\": [{\"label\":\"\",\"value\":\"\"}],\"calculateServer\":false,\"input\":true,\"tableView\":false,\"defaultValue\":{\"\":false}}";
            return schemaJson;
        }
    }
}
