/*
 * Wraps already-built component JSON in a form.io container; componentsJson goes in raw between
 * brackets, so it must be comma-joined objects without brackets.
 */
using UiPath.Form.ActivityLibrary.Interface;

namespace UiPath.Form.ActivityLibrary.FormComponent.Formio.Layout
{
    internal class ContainerLayoutComponent : IFormLayoutComponent
    {
        public string GetSchema(string label, string key, string componentsJson, bool hideLabel)
        {
            return @"{""label"":""" + label + @""",""hideLabel"":" +hideLabel.ToString()?.ToLower()+ @",""tableView"":true,""type"":""container"",""input"":true,""key"":""" + key + @""",""components"":[" + componentsJson + "]}";
        }
    }
}
