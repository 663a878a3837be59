/*
 * Wraps already-joined component JSON in a form.io panel whose title repeats the label.
 */
using UiPath.Form.ActivityLibrary.Interface;

namespace UiPath.Form.ActivityLibrary.FormComponent.Formio.Layout
{
    internal class PanelLayoutComponent : IFormLayoutComponent
    {
        public string GetSchema(string label, string key, string componentsJson, bool hideLabel)
        {
            return @"{""label"":""" + label + @""",""title"":""" + label + @""",""type"":""panel"",""key"":""" + key + @""",""components"":[" + componentsJson + "]}";
        }
    }
}
