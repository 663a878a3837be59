/*
 * Maps dynamic activity fields to properties by resolving each field's CLR type name with
 * reflection, keeping the input order.
 */
using Newtonsoft.Json;
using UiPath.Platform.DynamicActivities;

namespace UiPath.LanguageModel.Workflow.DynamicActivities.Helpers
{
    public static class DynamicActivityFieldHelper
    {
        public static List<DynamicActivityProperty> GetDynamicActivityProperties(List<DynamicActivityField> dynamicActivityFields)
        {
            List<DynamicActivityProperty> dynamicActivityProperties = new List<DynamicActivityProperty>();

            foreach (var field in dynamicActivityFields)
            {
                // Passing false makes an unresolvable name return null instead of throwing, so
                // such fields are skipped and the result can be shorter than the input.
                var type = Type.GetType(field.ClrType, false);

                if (type == null)
                {
                    continue;
                }

                dynamicActivityProperties.Add(new DynamicActivityProperty(field, type));
            }

            return dynamicActivityProperties;
        }
    }
}
