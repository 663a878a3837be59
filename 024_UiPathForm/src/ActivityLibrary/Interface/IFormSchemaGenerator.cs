/*
 * Contract for building form schema JSON from a name-to-argument dictionary, once from design
 * options and once at runtime with an activity context and a column limit, plus reading field keys
 * and components back out of a schema string.
 */
using System.Collections.Generic;
using System.Activities;
using UiPath.Form.ActivityLibrary.FormComponent.Formio;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.ActivityLibrary.Interface
{
    public interface IFormSchemaGenerator
    {
        string GenerateSchema(Dictionary<string, Argument> fieldsCollection, FormDesignOptions formOptions, string existingFormSchema);
        string GenerateRuntimeSchema(Dictionary<string, Argument> fieldsCollection, string formSchemaJson, ActivityContext context, int MaxColumnsForSchemaGeneration);
        List<string> GetFormFieldKeysFromSchema(string schema);
        FormIOComponent GetFormIoComponentByKey(string schema, string key);
    }
}
