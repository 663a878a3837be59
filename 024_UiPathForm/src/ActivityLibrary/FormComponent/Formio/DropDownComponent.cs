/*
 * Renders an enum type as a form.io select. Each enum member becomes one item in data.values. When
 * FormDropdownComponentOptions supply both a hidden-field key and a parent key, a logic rule
 * replaces those values at runtime with the hidden field's entry indexed by the parent's value.
 */
using System;
using UiPath.Form.ActivityLibrary.FormComponent.ComponentOptions;
using UiPath.Form.ActivityLibrary.Interface;

namespace UiPath.Form.ActivityLibrary.FormComponent.Formio
{
    internal class DropDownComponent: FormComponentBase
    {
        public override string GetSchema(Type type, string label, string key, bool isReadOnly, int depth, FormComponentOptions additionalParams = null)
        {
            // Only the exact FormDropdownComponentOptions type is used; other or derived options
            // count as none, which gives empty logic.
            var dropdownOption = additionalParams?.GetType() == typeof(FormDropdownComponentOptions) ? (FormDropdownComponentOptions)additionalParams : null;

            var finalData = string.Empty;

            var attributeNames = type.GetEnumNames();
            var attributeValues = type.GetEnumValues();

            for (int i = 0; i < attributeNames.Length; i++)
            {
                // GetEnumValues holds boxed enum members, so ToString yields the member name:
                // Color.Red gives label Red and value Red, not the number.
                finalData += GetItemSchema(attributeNames[i], attributeValues.GetValue(i).ToString()) + ",";
            }

            // An enum with no members leaves an empty values array.
            finalData = finalData.TrimEnd(',');

            var logic = GetConditionalLogic(dropdownOption?.HiddenFieldDropdownKey, dropdownOption?.ParentDropdownKey);
            var dropdownSchema = @"{""label"": """ + label + @""",""disabled"":" + isReadOnly.ToString()?.ToLower() + @",""mask"": false,""tableView"": true,""alwaysEnabled"": false,""type"": ""select"",""input"": true,""key"": """ + key + @""",""defaultValue"": """",""reorder"": false,""logic"": " + logic + @",""validate"":{ ""select"":false,""customMessage"":"""",""json"":""""},""conditional"":{ ""show"":"""",""when"":"""",""json"":""""},""data"":{""values"":[" + finalData + @"]},""valueProperty"":""value"",""selectThreshold"":0.3,""encrypted"":false,""properties"":{},""customConditional"":"""",""lazyLoad"":false,""selectValues"":"""",""disableLimit"":false,""sort"":"""",""reference"":false}";
            return dropdownSchema;
        }
        private string GetItemSchema(string label, string value)
        {
            var itemSchema = @"{""label"":""" + label + @""",""value"":""" + value + @"""}";
            return itemSchema;
        }
        private string GetConditionalLogic(string hiddenFieldKey, string parentKey)
        {
            // Both keys are needed; if either is null or empty the select keeps its static enum
            // values.
            if (string.IsNullOrEmpty(hiddenFieldKey) || string.IsNullOrEmpty(parentKey))
            {
                return @"[]";
            }

            // With hidden key h and parent key p the merged schema is values : data.h[data.p], and
            // the trigger result = true applies the rule unconditionally.
            return @"[{""name"": ""logic"",""trigger"": {""type"": ""javascript"",""javascript"": ""result = true;"",""simple"": {""show"": true}},""actions"": [{""name"": ""action"",""type"": ""mergeComponentSchema"",""schemaDefinition"": ""schema = {data : {values : data." + hiddenFieldKey + "[data." + parentKey + @"]}}""}]}]";
        }

    }
}
