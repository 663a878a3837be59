using System;
using System.Collections.Generic;
using System.Activities;
using UiPath.OutOfProcessUi.Common.Interface;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;

namespace UiPath.Form.ActivityLibrary.Interface
{
    /// <summary>
    /// Adds the out-of-process window and the dropdown handling used by the Form activity.
    /// </summary>
    public interface IFormLibraryForFormActivity : IFormLibrary
    {
        /// <summary>
        /// Event that gives the data rendered by the form in JSON format after clicking a submit button
        /// </summary>
        event EventHandler<string> OnFormSubmited;

        /// <summary>
        /// Event that gives the data rendered by the form in JSON format after the user closes the form
        /// </summary>
        event EventHandler<string> OnFormClosed;
       

        /// <summary>
        /// Get Dropdown Json based on Argument Collection
        /// </summary>
        /// <param name="fieldsCollection"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        Dictionary<string, object> GetDropDownJsonFromInputCollection(Dictionary<string, Argument> fieldsCollection, ActivityContext context);

        /// <summary>
        /// Prepares the Json to send to out of process client
        /// It is essential for handling dropownJson in Form Activity
        /// </summary>
        /// <param name="collection"></param> 
        /// <param name="inputDataJson"></param> 
        /// <param name="formRenderOptions"></param> 
        /// <returns></returns>
        Dictionary<string, object> MergeCollectionJsonWithDataJson(Dictionary<string, object> collection, string inputDataJson, FormRenderOptions formRenderOptions);

        /// <summary>
        /// Initialization of the form
        /// </summary>
        /// <param name="formSchemaJson"></param>
        /// <param name="formRenderOptions"></param>
        /// <param name="outOfProcessFormClient"></param>
        /// <returns></returns>
        string InitializeForm(string formSchemaJson, FormRenderOptions formRenderOptions, IOutOfProcessFormClient outOfProcessFormClient);

        /// <summary>
        /// Receives data and jsonDataDictionary to update the form at runtime
        /// </summary>
        /// <param name="data"></param> 
        /// <param name="dropdownDataJson"></param> 
        /// <param name="dropdownParentJson"></param> 
        /// <param name="runDoBlockFirst"></param> 
        void UpdateFormData(Dictionary<string, object> data, Dictionary<string, object> dropdownDataJson, string dropdownParentJson, bool runDoBlockFirst = false);

        /// <summary>
        ///  Update the Client so that await can work. This has to be called after initializing the form and creating the client
        /// </summary>
        /// <param name="outOfProcessFormClient"></param>
        void SetOutOfProcessClient(IOutOfProcessFormClient outOfProcessFormClient);

        /// <summary>
        /// Launches the Form in NewWindow mode
        /// </summary>
        void ShowWindow();
    }
}
