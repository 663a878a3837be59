using System.Activities;
using System.Collections.Generic;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.ActivityLibrary.Contracts.Interfaces
{
    /// <summary>
    /// What a running form activity asks of the form library: render the form, read its inputs,
    /// write its outputs and build the runtime schema.
    /// </summary>
    public interface IFormLibraryRendererService
    {
        string RenderForm(string formSchemaJson, Dictionary<string, Argument> fieldsCollection, string inputDatJson, ActivityContext context, FormRenderOptions formRenderOptions);
        string RenderForm(string formSchemaJson, Dictionary<string, object> inputDataJson, FormRenderOptions formRenderOptions);
        Dictionary<string, object> GetInputValuesFromContext(Dictionary<string, Argument> fieldsCollection, ActivityContext context);
        bool SetOutputCollectionFromJson(Dictionary<string, Argument> fieldsCollction, ActivityContext context, string dataJson);
        string GetRuntimeSchema(string formSchemaJson, Dictionary<string, Argument> fieldsCollection, ActivityContext context, int MaxColumnsForSchemaGeneration = 10);
    }
}
