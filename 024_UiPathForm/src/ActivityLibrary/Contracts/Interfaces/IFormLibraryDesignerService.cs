using System.Activities;
using System.Collections.Generic;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.ActivityLibrary.Contracts.Interfaces
{
    /// <summary>
    /// What an activity designer asks of the form library: open the form designer, check a schema
    /// against the activity's fields, and the designer's display texts.
    /// </summary>
    public interface IFormLibraryDesignerService
    {
        FormModel DesignForm(Dictionary<string, Argument> fieldsCollection, FormDesignOptions formDesignOptions, string existingFormSchemaJson = null);
        FormModel DesignForm(string formSchemaJson, FormDesignOptions formDesignOptions);
        bool IsSchemaOutOfSyncWithFieldCollection(string formSchemaJson, Dictionary<string, Argument> fieldsCollection);
        string GetFormioDisplayStrings();
    }
}
