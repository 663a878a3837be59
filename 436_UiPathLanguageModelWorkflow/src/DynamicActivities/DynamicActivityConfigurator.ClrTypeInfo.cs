using Newtonsoft.Json.Linq;

namespace UiPath.LanguageModel.Workflow.DynamicActivities;

internal partial class DynamicActivityConfigurator
{
    /// <summary>
    /// Parses a decoded configuration and adds to each of its fields the CLR type, the design-time
    /// Identifier and, for JIT fields, the type name (see SetFieldAdditionalProperties).
    /// </summary>
    private JObject AddClrTypeInfoToFields(string configuration)
    {
        var dynamicConfig = JObject.Parse(configuration);
        if (dynamicConfig[DapConstants.FieldsContainerProperty] is JObject container &&
            container[DapConstants.PropertyFields] is JArray fields)
        {
            foreach (var field in fields.OfType<JObject>())
            {
                SetFieldAdditionalProperties(field);
            }
        }

        return dynamicConfig;
    }
}
