/*
 * Contract for designing, rendering and reading back forms. Fields are keyed by name to workflow
 * Arguments, and values move between ActivityContext, dictionaries and data JSON.
 */
using UiPath.Form.ActivityLibrary.Contracts;
using System.Collections.Generic;
using System.Activities;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.ActivityLibrary.Interface
{
    public interface IFormLibrary
    {
        /// <summary>
        /// A form is designed either from argument fields, optionally against an existing schema,
        /// or from schema JSON alone.
        /// </summary>
        FormModel DesignForm(Dictionary<string, Argument> fieldsCollection, FormDesignOptions formDesignOptions, string existingFormSchemaJson = null);
        FormModel DesignForm(string formSchemaJson, FormDesignOptions formDesignOptions);

        bool IsSchemaOutOfSyncWithFieldCollection(string formSchemaJson, Dictionary<string, Argument> fieldsCollection);

        Dictionary<string, object> GetInputValuesFromContext(Dictionary<string, Argument> fieldsCollection, ActivityContext context);
        string RenderForm(string formSchemaJson, Dictionary<string, Argument> fieldsCollection, string dataJson, ActivityContext context, FormRenderOptions formRenderOptions);
        string RenderForm(string formSchemaJson, Dictionary<string, object> inputDataJson, FormRenderOptions formRenderOptions);
        /// <summary>
        /// maxColumnsForSchemaGeneration defaults to 10 when not given.
        /// </summary>
        string GetRuntimeSchema(string formSchemaJson, Dictionary<string, Argument> fieldsCollection, ActivityContext context, int maxColumnsForSchemaGeneration = 10);
        /// <summary>
        /// Returns a bool, unlike SetOutputCollectionFromData, which takes an already-parsed
        /// dictionary and returns nothing.
        /// </summary>
        bool SetOutputCollectionFromJson(Dictionary<string, Argument> fieldsCollection, ActivityContext context, string dataJson);
        void SetOutputCollectionFromData(Dictionary<string, Argument> fieldsCollection, ActivityContext context, Dictionary<string, object> data);
        string GetFormioDisplayStrings();
    }
}
