/*
 * Builds Formio.js form schema JSON from workflow arguments by concatenating per-component schema
 * strings, not by building a JSON object tree. GenerateSchema adds components for arguments whose
 * keys are not yet in an existing schema. It treats companion arguments with reserved suffixes as
 * dropdown, child-dropdown or select-box markers, and adds action buttons only when the schema
 * starts empty. GenerateRuntimeSchema handles DataTable arguments only. For keys already present
 * it splices grid column schemas into the existing JSON text, and for new keys it returns grid
 * schemas that are appended to the array. Key lookups deserialize the schema into FormIOComponent
 * lists and walk panels, columns, tables and tabs recursively.
 */
using Newtonsoft.Json;
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using UiPath.Form.ActivityLibrary.FormComponent;
using UiPath.Form.ActivityLibrary.FormComponent.ComponentOptions;
using UiPath.Form.ActivityLibrary.FormComponent.Factory;
using UiPath.Form.ActivityLibrary.FormComponent.Formio;
using UiPath.Form.ActivityLibrary.FormComponent.Formio.Layout;
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.Form.ActivityLibrary.Utilities;
using UiPath.Form.Host.Library.FormComponent.Formio;
using UiPath.Markup.Activities.Designers;

namespace UiPath.Form.ActivityLibrary.FormSchemaGenerator.Formio
{
    public class FormioSchemaGenerator : IFormSchemaGenerator
    {
        /// <summary>
        /// Generate Formio.Js Form Schema for a given design time schema
        /// </summary>
        /// <param name="fieldsCollection"></param>
        /// <param name="formOptions"></param>
        /// <param name="existingFormSchema"></param>
        /// <returns></returns>
        public string GenerateSchema(Dictionary<string, Argument> fieldsCollection, Contracts.FormOptions.FormDesignOptions formOptions, string existingFormSchema)
        {
            StringBuilder formSchema = new StringBuilder();
            // Keys found anywhere in the existing schema, including inside layout containers;
            // fields with these keys are skipped, so generating again does not duplicate them.
            List<string> existingFormSchemaKeys = GetFormFieldKeysFromSchema(existingFormSchema);

            formSchema.Append(existingFormSchema);
            if (string.IsNullOrWhiteSpace(existingFormSchema))
            {
                formSchema.Append("[");
            }
            else
            {
                // The existing array is reopened by stripping its closing bracket: "[{...}]"
                // becomes "[{...}" followed by a comma. "[]" becomes "[" with no comma, so the
                // first new component is not preceded by one.
                formSchema = new StringBuilder(formSchema.ToString().TrimEnd(']'));
                if (!existingFormSchema.Equals("[]")) formSchema.Append(",");
            }

            // This one options object is passed to every plain field; only dropdown and select-box
            // fields get their own.
            var formAdditionalParams = new FormComponentOptions()
            {
                CallingActivity = formOptions?.CallingActivity
            };

            foreach (var field in fieldsCollection ?? new Dictionary<string, Argument>())
            {
                if (!existingFormSchemaKeys.Contains(field.Key))
                {
                    // Companion arguments whose keys end with a reserved suffix describe another
                    // field's options and never get a component of their own.
                    if (!Constants.ReservedSuffixKeywordList.Any(suffix => field.Key.EndsWith(suffix)))
                    {
                        // A field "Country" is a dropdown when "Country" plus DropdownListSuffix
                        // exists with an allowed type. A child dropdown also needs a parent-suffix
                        // companion and uses its own type check. A select box needs a
                        // SelectBoxesSuffix companion.
                        bool isDropdown = fieldsCollection.ContainsKey(field.Key + Constants.DropdownListSuffix) && Utils.IsAllowedDropdownType(fieldsCollection[field.Key + Constants.DropdownListSuffix]?.ArgumentType);
                        bool isChildDropdown = fieldsCollection.ContainsKey(field.Key + Constants.DropdownListSuffix) && fieldsCollection.ContainsKey(field.Key + Constants.DropdownListParentSuffix) && Utils.IsAllowedChildDropdownType(fieldsCollection[field.Key + Constants.DropdownListSuffix]?.ArgumentType);
                        bool isSelection = fieldsCollection.ContainsKey(field.Key + Constants.SelectBoxesSuffix) && Utils.IsAllowedDropdownType(fieldsCollection[field.Key + Constants.SelectBoxesSuffix]?.ArgumentType);
                        FormComponentOptions fieldAdditionalParams = formAdditionalParams;
                        if (isDropdown || isChildDropdown)
                        {
                            var dropdownAdditionalParams = new FormDropdownComponentOptions()
                            {
                                IsDropdown = isDropdown,
                                IsChildDropdown = isChildDropdown,
                                CallingActivity = formOptions?.CallingActivity
                            };
                            // For a child dropdown, the parent companion's literal string names
                            // the parent dropdown, and the companion key is recorded as the hidden
                            // field that carries it. IsDropdown is forced true even when the plain
                            // dropdown type check failed.
                            if (isChildDropdown && fieldsCollection.TryGetValue(field.Key + Constants.DropdownListParentSuffix, out Argument parentDropdownArgument))
                            {
                                dropdownAdditionalParams.IsDropdown = true;
                                dropdownAdditionalParams.ParentDropdownKey = ReadValueFromArgument(parentDropdownArgument);
                                dropdownAdditionalParams.HiddenFieldDropdownKey = field.Key + Constants.DropdownListParentSuffix;
                            }
                            fieldAdditionalParams = dropdownAdditionalParams;
                        }

                        // A select-box companion takes precedence: its options replace any
                        // dropdown options built above.
                        fieldAdditionalParams = !isSelection ? fieldAdditionalParams : new FormSelectboxComponentOptions()
                        {
                            CallingActivity = formOptions?.CallingActivity
                        };

                        var schema = GetSchema(field, fieldAdditionalParams);
                        // The hidden field is emitted only when the child dropdown itself produced
                        // a schema, and it is placed ahead of it in the array.
                        if (isChildDropdown && !string.IsNullOrEmpty(schema))
                        {
                            var parentDropdownKey = field.Key + Constants.DropdownListParentSuffix;
                            var hiddenfieldSchema = GetHiddenFieldSchema(parentDropdownKey, parentDropdownKey, null, true);
                            if (!string.IsNullOrEmpty(hiddenfieldSchema))
                            {
                                formSchema.Append(hiddenfieldSchema);
                                formSchema.Append(",");
                            }
                        }

                        // Each appended component is followed by a comma; the trailing one is
                        // trimmed when the array is closed.
                        if (!string.IsNullOrEmpty(schema))
                        {
                            formSchema.Append(schema);
                            formSchema.Append(",");
                        }
                    }
                }
            }

            // Buttons are added only when starting from an empty schema, so regenerating over an
            // existing form never adds a second set.
            if (string.IsNullOrWhiteSpace(existingFormSchema) || existingFormSchema.Equals("[]"))
            {
                var additionalParams = new FormComponentOptions()
                {
                    CallingActivity = formOptions?.CallingActivity
                };

                // fieldsCollection?.Count > 0 is false for a null or empty collection, so the
                // default submit button needs at least one argument; configured auto buttons are
                // added regardless.
                formSchema.Append(GetActionButtons(formOptions, (fieldsCollection?.Count > 0), additionalParams));
            }

            // With an empty start, one field and the default button, the text "[field,button,"
            // closes to "[field,button]"; with nothing appended, "[" closes to "[]".
            return formSchema?.ToString().TrimEnd(',') + "]";
        }

        public List<string> GetFormFieldKeysFromSchema(string schema)
        {
            // A null or empty schema yields an empty key list without attempting deserialization.
            if (string.IsNullOrEmpty(schema))
            {
                return new List<string>();
            }

            // The schema must be a JSON array of components; the recursive walk then collects keys
            // at every nesting level.
            var formIoComponents = JsonConvert.DeserializeObject<List<FormIOComponent>>(schema);
            return GetFormComponentKeys(formIoComponents);
        }

        /// <summary>
        /// Returns null for a missing schema or when no component at any depth has the key.
        /// </summary>
        public FormIOComponent GetFormIoComponentByKey(string schema, string key)
        {
            if (string.IsNullOrEmpty(schema))
            {
                return null;
            }

            var formIoComponents = JsonConvert.DeserializeObject<List<FormIOComponent>>(schema);
            return GetFormioComponentByKey(formIoComponents, key);
        }

        public string GenerateRuntimeSchema(Dictionary<string, Argument> fieldsCollection, string formSchemaJson, ActivityContext context, int MaxColumnsForSchemaGeneration)
        {
            List<string> existingFormSchemaKeys = this.GetFormFieldKeysFromSchema(formSchemaJson);
            StringBuilder newSchemaKeysBuilder = new StringBuilder();

            foreach (var field in fieldsCollection ?? new Dictionary<string, Argument>())
            {
                // Dropdown companion arguments whose type passes the runtime check are not turned
                // into components of their own.
                if (field.Key.EndsWith(Constants.DropdownListSuffix))
                {
                    if (Utils.IsAllowedTypeForRuntimeSchemaGeneration(field.Value?.ArgumentType))
                    {
                        continue;
                    }
                }

                // formSchemaJson is passed by ref because existing grids are filled in directly in
                // the string. The return value holds only schemas for keys not yet in the form.
                // The key doubles as label, and an InArgument makes the grid read-only.
                var schema = this.GenerateRuntimeSchema(existingFormSchemaKeys, ref formSchemaJson, context, field.Value, field.Key, field.Key, field.Value is InArgument, MaxColumnsForSchemaGeneration);
                if (!string.IsNullOrEmpty(schema))
                {
                    newSchemaKeysBuilder.Append(schema);
                    newSchemaKeysBuilder.Append(",");
                }
            }

            if (!string.IsNullOrEmpty(newSchemaKeysBuilder?.ToString()))
            {
                // Appends runtime grid schemas to the existing array the same way as design time:
                // strip the closing bracket, add a comma unless the array is "[]", re-close.
                formSchemaJson = string.IsNullOrEmpty(formSchemaJson) ? $"[{newSchemaKeysBuilder.ToString().TrimEnd(',')}]" : formSchemaJson?.TrimEnd(']') + (formSchemaJson.Equals("[]") ? "" : ",") + $"{newSchemaKeysBuilder.ToString().TrimEnd(',')}]";
            }

            return formSchemaJson;
        }

        private string ReadValueFromArgument(Argument argument)
        {
            // Only a string literal expression yields a value; any other expression gives null.
            var literal = argument.Expression as Literal<string>;
            return literal?.Value;
        }

        private string GetSchema(KeyValuePair<string, Argument> field, FormComponentOptions formComponentOptions)
        {
            bool isReadOnly = false;
            // Dropdown options make the factory lookup use DropDownType instead of the argument's
            // own type; select-box options keep the argument type.
            var fieldType = formComponentOptions is FormDropdownComponentOptions ? typeof(DropDownType) : field.Value.ArgumentType;
            string formSchema = string.Empty;

            // In arguments only carry data into the form, so their components are read-only; other
            // directions stay editable.
            if (field.Value is InArgument)
            {
                isReadOnly = true;
            }

            var component = FormioComponentFactory.GetComponent(fieldType, formComponentOptions);

            // A type the factory does not support yields null, leaving an empty string that
            // GenerateSchema skips.
            if (component != null)
            {
                formSchema = component.GetSchema(fieldType, field.Key, field.Key, isReadOnly, 0, formComponentOptions);
            }

            return formSchema;
        }

        private string GetButtonSchema(string key, string label, FormComponentOptions additionalParams, bool isAlwaysEnabled = true)
        {
            // Built with a null type; the fourth argument position, which carries isReadOnly in
            // GetSchema above, carries isAlwaysEnabled here and in GetHiddenFieldSchema.
            return new SubmitButtonComponent().GetSchema(null, label, key, isAlwaysEnabled, 0, additionalParams);
        }

        private string GetHiddenFieldSchema(string key, string label, FormComponentOptions additionalParams, bool isAlwaysEnabled = true)
        {
            return new HiddenComponent().GetSchema(null, label, key, isAlwaysEnabled, 0, additionalParams);
        }

        private string GetActionButtons(Contracts.FormOptions.FormDesignOptions designOptions, bool generateSubmitButton, FormComponentOptions additionalParams)
        {
            string actionButtons = "";

            List<string> actionButtonsSchema = new List<string>();

            // Configured auto buttons win over the default submit button, which is used only when
            // none are configured and fields exist.
            if (designOptions?.FormAutoButtons?.Count > 0)
            {
                foreach (var formButton in designOptions.FormAutoButtons)
                {
                    // The shared options object is mutated per button, so each theme must be set
                    // immediately before that button's schema is built. It is the lower-cased enum
                    // name, and after the loop the object holds the last button's theme.
                    additionalParams.Theme = Enum.GetName(typeof(Contracts.FormButtonTheme), formButton.Theme).ToLower();
                    actionButtonsSchema.Add(GetButtonSchema(formButton.ActionValue, formButton.DisplayLabel, additionalParams, formButton.IsAlwaysEnabled ? formButton.IsAlwaysEnabled : false));
                }

                // All configured buttons are wrapped into a single layout component rather than
                // appended one by one.
                actionButtons = new FormAutoButtonLayoutComponent().GetSchema("label", "key", actionButtonsSchema);
            }
            else if (generateSubmitButton)
            {
                actionButtons = GetButtonSchema(Constants.SubmitButtonKey, Constants.SubmitButtonLabel, additionalParams, true);
            }

            return actionButtons;
        }

        private List<string> GetFormComponentKeys(List<FormIOComponent> formComponents)
        {
            List<string> formFields = new List<string>();

            if (formComponents == null)
            {
                return formFields;
            }

            foreach (var component in formComponents)
            {
                // Containers with a key are listed too, so a panel's key also causes a same-named
                // field to be skipped.
                if (!string.IsNullOrEmpty(component.Key))
                {
                    formFields.Add(component.Key);
                }

                // Panels, single columns and entries with no type hold their children in
                // Components; a null child list returns no keys.
                if (component.Type == FormIOLayoutComponents.Panel || component.Type == FormIOLayoutComponents.Column || string.IsNullOrEmpty(component.Type))
                {
                    List<string> numberComponents = GetFormComponentKeys(component.Components);
                    // Except keeps only keys not already collected and also drops repeats within
                    // the child list, so nested levels add no duplicates.
                    formFields.AddRange(numberComponents.Except(formFields));
                }

                if (component.Type == FormIOLayoutComponents.Columns)
                {
                    // Columns and Rows are turned back into text and parsed again to get typed
                    // component lists; a table's rows are lists of cells, each walked separately.
                    List<FormIOComponent> columns = JsonConvert.DeserializeObject<List<FormIOComponent>>(component.Columns.ToString());
                    List<string> columnComponents = GetFormComponentKeys(columns);
                    formFields.AddRange(columnComponents.Except(formFields));
                }

                if (component.Type == FormIOLayoutComponents.Table)
                {
                    var rows = JsonConvert.DeserializeObject<List<List<FormIOComponent>>>(component.Rows.ToString());
                    foreach (var row in rows)
                    {
                        List<string> tableComponents = GetFormComponentKeys(row);
                        formFields.AddRange(tableComponents.Except(formFields));
                    }
                }

                if (component.Type == FormIOLayoutComponents.Tabs)
                {
                    // Each tab is itself a component whose Components hold that tab's fields.
                    foreach (var tabComponent in component?.Components)
                    {
                        List<string> tabsComponents = GetFormComponentKeys(tabComponent.Components);
                        formFields.AddRange(tabsComponents.Except(formFields));
                    }
                }
            }

            return formFields;
        }

        /// <summary>
        /// Collect formio component by key
        /// </summary>
        /// <param name="formComponents"></param>
        /// <param name="key">Component key</param>
        /// <returns></returns>
        private dynamic GetFormioComponentByKey(IEnumerable<FormIOComponent> formComponents, string key)
        {
            FormIOComponent formComponent = null;

            if (formComponents == null)
            {
                return null;
            }

            foreach (var component in formComponents)
            {
                // Search is depth-first in document order: a component is matched before its
                // children, and the first match ends the search.
                if (component?.Key == key)
                {
                    return component;
                }

                if (component?.Type == FormIOLayoutComponents.Panel || component?.Type == FormIOLayoutComponents.Column || component?.Type == null)
                {
                    formComponent = GetFormioComponentByKey(component?.Components, key);
                    if (formComponent != null)
                    {
                        return formComponent;
                    }
                }

                if (component?.Type == FormIOLayoutComponents.Columns)
                {
                    List<FormIOComponent> columns = JsonConvert.DeserializeObject<List<FormIOComponent>>(component?.Columns.ToString());
                    formComponent = GetFormioComponentByKey(columns, key);
                    if (formComponent != null)
                    {
                        return formComponent;
                    }
                }

                if (component?.Type == FormIOLayoutComponents.Table)
                {
                    var rows = JsonConvert.DeserializeObject<List<List<FormIOComponent>>>(component?.Rows.ToString());
                    foreach (var row in rows)
                    {
                        formComponent = GetFormioComponentByKey(row, key);
                        if (formComponent != null)
                        {
                            return formComponent;
                        }
                    }
                }

                if (component?.Type == FormIOLayoutComponents.Tabs)
                {
                    foreach (var tabComponent in component?.Components)
                    {
                        formComponent = GetFormioComponentByKey(tabComponent.Components, key);
                        if (formComponent != null)
                        {
                            return formComponent;
                        }
                    }
                }
            }

            return null;
        }

        private string GenerateRuntimeSchema(List<string> schemaKeys, ref string formSchemaJson, ActivityContext context,
            Argument argument, string key, string label, bool isReadOnly, int dataTableColumConfig)
        {
            // Passed as the last GetSchema argument when filling an existing grid; the new-key
            // branch passes a literal 0 as well.
            const int maximumRowsForRuntimeSchema = 0;

            // Only DataTable arguments produce runtime schema; every other type returns an empty
            // string.
            if (argument.ArgumentType == typeof(DataTable))
            {
                DataTable dataTable = (DataTable)context.GetValue(argument);
                // A table with more columns than the configured limit is left out entirely: with a
                // limit of 10, a 12-column table returns empty. A null table passes this check.
                if (dataTable is object && dataTable?.Columns?.Count > dataTableColumConfig)
                {
                    return string.Empty;
                }
                if (schemaKeys.Contains(key))
                {
                    // An existing data grid or edit grid that already has child components is left
                    // untouched, so its columns are never added twice; the type match ignores
                    // case.
                    if (Constants.FormioDataGridType.Equals(this.GetFormIoComponentByKey(formSchemaJson, key)?.Type, StringComparison.InvariantCultureIgnoreCase) ||
                        Constants.FormioEditGridType.Equals(this.GetFormIoComponentByKey(formSchemaJson, key)?.Type, StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (this.GetFormIoComponentByKey(formSchemaJson, key)?.Components?.Count > 0)
                        {
                            return string.Empty;
                        }
                    }

                    var component = FormioComponentFactory.GetComponent(argument.ArgumentType);
                    if (component == null)
                    {
                        return string.Empty;
                    }

                    var schema = component.GetSchema(dataTable, label, key, isReadOnly, maximumRowsForRuntimeSchema);
                    
                    // The grid is located textually: first the exact text "key":"<key>" with no
                    // whitespace, then the first FormioComponentsDisplay marker after it. If
                    // either is missing, nothing is inserted.
                    var startIndex = formSchemaJson.IndexOf($"\"key\":\"{key}\"");
                    if (startIndex != -1)
                    {
                        int displayComponentIndex = formSchemaJson?.Substring(startIndex).IndexOf(Constants.FormioComponentsDisplay) ?? -1;
                        if (displayComponentIndex != -1)
                        {
                            // Offset is key position plus the marker's distance from it plus the
                            // length of FormioComponentsInsertLocationString: key at 100, marker
                            // 40 further, a 15-character string gives insertion at 155.
                            int componentStartIndex = startIndex + displayComponentIndex + Constants.FormioComponentsInsertLocationString.Length;
                            formSchemaJson = formSchemaJson.Insert(componentStartIndex, schema);
                        }
                    }

                    // Empty because the change was made in formSchemaJson itself, so the caller
                    // has nothing to append.
                    return string.Empty;
                }
                else
                {
                    var component = FormioComponentFactory.GetComponent(argument.ArgumentType);
                    if (component == null)
                    {
                        return string.Empty;
                    }

                    // A new key gets a grid schema built from the argument type, merged with the
                    // column schema built from the table's data.
                    string emptyDatatableSchema = component.GetSchema(argument.ArgumentType, label, key, isReadOnly, 0);
                    string datatableSchema = component.GetSchema(dataTable, label, key, isReadOnly, 0);

                    if (string.IsNullOrEmpty(emptyDatatableSchema) || string.IsNullOrEmpty(datatableSchema))
                    {
                        return string.Empty;
                    }

                    // Trailing braces, then brackets, are trimmed from the type-based schema to
                    // reopen its innermost array; the data schema goes inside and "]}" closes it.
                    // For example, text ending in "components":[]} becomes "components":[ plus the
                    // data plus ]}.
                    return $"{emptyDatatableSchema?.TrimEnd('}')?.TrimEnd(']')}{datatableSchema}]}}";
                }
            }

            // Non-DataTable arguments reach here and contribute nothing.
            return string.Empty;
        }
    }
}
