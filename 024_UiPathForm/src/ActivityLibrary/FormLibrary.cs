using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Collections.Generic;
using System.Linq;
using UiPath.Form.ActivityLibrary.FormDesigner.Factory;
using UiPath.Form.ActivityLibrary.FormSchemaGenerator.Factory;
using UiPath.Form.ActivityLibrary.Interface;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Form.ActivityLibrary.LibraryHelper;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;
using UiPath.Form.ActivityLibrary.Contracts.Interfaces;
using UiPath.Form.ActivityLibrary.Contracts.Service;
using UiPath.Form.ActivityLibrary.Utilities;
using UiPath.OutOfProcessUi.Common;
using UiPath.OutOfProcessUi.Common.Client;
using UiPath.OutOfProcessUi.Common.Interface;
using UiPath.Form.Host.Local;
using UiPath.Form.Host.Local.Interface;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Activities.Contracts;
using System.Globalization;

namespace UiPath.Form.ActivityLibrary
{
    #region Form Library Class
    /// <summary>
    /// This is the central class to hold the logic related to the form design,rendering, setting input and output, getting the runtime schema generation etc
    /// </summary>
    public class FormLibrary : IFormLibraryForFormActivity, IFormLibrary
    {
        #region Private Properties
        private readonly IFormSchemaGenerator _formSchemaGenerator;
        private readonly IFormDesignerConfigBuilder _formDesignerConfigBuilder;
        private readonly IOutOfProcessUiCreator _outOfProcessCreator;
        private readonly IFormStyles _formStyles = new FormStyles();
        private IFormPresenter _formPresenter;
        /// <summary>
        /// Starts unsignaled, and UpdateFormData blocks on it until a client exists. The injecting
        /// constructor, both DesignForm/RenderForm paths, InitializeForm and SetOutOfProcessClient
        /// set it. With the default constructor, UpdateFormData waits until one of those has run.
        /// It is never reset, so a later wait does not block even after a client is disposed.
        /// </summary>
        private ManualResetEvent _outofProcFormClientInitialized = new ManualResetEvent(false);
        private readonly IFormLibraryDataHelper _formLibraryDataHelper = new FormLibraryDataHelper();
        public IOutOfProcessFormClient _outofProcFormClient;
        public string _formLastUpdatedTimeStamp;
        #endregion

        #region Events
        public event EventHandler<string> OnFormSubmited;
        public event EventHandler<string> OnFormClosed;
        #endregion

        #region Constructor
        public FormLibrary()
        {
            _formSchemaGenerator = FormSchemaGeneratorFactory.GetSchemaGenerator(SchemaGeneratorType.formio);
            _formDesignerConfigBuilder = FormDesignerConfigBuilderFactory.GetBuilderConfig(SchemaGeneratorType.formio);
            _outOfProcessCreator = new OutOfProcessUiCreator();
        }

        public FormLibrary(SchemaGeneratorType schemaGeneratorType, IFormPresenter formPresenter = null, IOutOfProcessUiCreator outOfProcessUiCreator = null, IOutOfProcessFormClient outOfProcessFormClient = null)
        {
            _formSchemaGenerator = FormSchemaGeneratorFactory.GetSchemaGenerator(schemaGeneratorType);
            _formDesignerConfigBuilder = FormDesignerConfigBuilderFactory.GetBuilderConfig(schemaGeneratorType);
            _formPresenter = formPresenter;
            _outOfProcessCreator = outOfProcessUiCreator ?? new OutOfProcessUiCreator();
            _outofProcFormClient = outOfProcessFormClient;
            // A client passed in here counts as ready, so UpdateFormData can go ahead without a
            // render or design call first.
            _outofProcFormClientInitialized.Set();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// This method returns the form model using form schema and formDesignerInputs. This method internally invokes the form designer method to show the form builder designer do the form edit and returns the latest form schema.
        /// </summary>
        /// <param name="fieldsCollection">This is the collection of fields available on the create form activity to explicitly build the initial schema if the initial schema json is not passed</param>
        /// <param name="formDesignOptions">This is the form options.This hold all the options related to form designer</param>
        /// <param name="existingFormSchemaJson">This is the initial form Schema.If empty this method will create a new schema with the given name and type from form Options and then process each of the input fields from the collection and add the corresponding components to the schema</param>
        public FormModel DesignForm(Dictionary<string, Argument> fieldsCollection, FormDesignOptions formDesignOptions, string existingFormSchemaJson = null)
        {
            try
            {
                // Create Schema first if provided from the UI
                existingFormSchemaJson = GenerateSchema(fieldsCollection, existingFormSchemaJson, formDesignOptions);

                // Render the designer for editing the schema
                return DesignForm(existingFormSchemaJson, formDesignOptions);
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// This method returns the form model using form schema and formDesignerInputs. This method internally invokes the form designer method to show the form builder designer do the form edit and returns the latest form schema.
        /// </summary>
        /// <param name="formSchemaJson">This is the form schema that is required to design the form</param>
        /// <param name="formDesignOptions">This is the form options.This hold all the options related to form designer</param>
        public FormModel DesignForm(string formSchemaJson, FormDesignOptions formDesignOptions)
        {
            if (formDesignOptions == null)
            {
                formDesignOptions = new FormDesignOptions();
            }
            SetStudioTheme(formDesignOptions);
            SetThreadCultureInfo(Thread.CurrentThread.CurrentUICulture.Name);
            GetFormPresenter();
            try
            {
                // The using disposes the client when this method returns, but _outofProcFormClient
                // keeps pointing at it afterwards. Each call subscribes a new forwarding handler
                // on the fresh client.
                using var formclient =  _outofProcFormClient = _outOfProcessCreator.GetFormClient(FormHostDependencies.Paths);
                ConLog.Write("Form Lib - RenderForm - Out of Proc - Created");
                // This is signaled only after the client is created, so a waiting UpdateFormData
                // call never sees a null field from this path.
                _outofProcFormClientInitialized.Set();
                _outofProcFormClient.OnFormSubmited += (sender, e) =>
                {
                    OnFormSubmited?.Invoke(sender, e);
                };
                string inputData = GetInputJsonForDesignForm(formSchemaJson, formDesignOptions);
                var ss = _outofProcFormClient.DesignForm(inputData);
                ConLog.Write("Form Lib - RenderForm - End");
                // A null reply from the designer is passed on as a null FormModel and is not
                // parsed.
                if (ss==null)
                {
                    return null;
                }
                var value = JObject.Parse(ss).ToObject<FormModel>();
                return value;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// This method does the dynamic collection check by comparing the field keys to identify if the formSchema requires modification to stay in sync with field collection.Returns true if the the form schema and field collection does not match
        /// </summary>
        /// <param name="formSchemaJson">This is the form Schema that needs to be rendered</param>
        /// <param name="formFieldsCollection">This is the collection of fields available on the create form activity </param>
        public bool IsSchemaOutOfSyncWithFieldCollection(string formSchemaJson, Dictionary<string, Argument> formFieldsCollection)
        {
            // A blank schema or the literal "[]" counts as having no fields, so it is reported as
            // in sync whatever the collection holds.
            if (!string.IsNullOrWhiteSpace(formSchemaJson) && !formSchemaJson.Equals("[]"))
            {
                List<string> keys = _formSchemaGenerator.GetFormFieldKeysFromSchema(formSchemaJson);
                var isSchemaOutOfSync = false;
                foreach (var k in formFieldsCollection ?? new Dictionary<string, Argument>())
                {
                    // A field is in sync when its key is in the schema, or when its name ends with
                    // a reserved dropdown, parent-list or select-box suffix. Fields with those
                    // suffixes feed list data rather than their own components. One missing key is
                    // enough to stop and report out of sync.
                    if (!(keys.Contains(k.Key) || IsKeyContainsReservedName(k.Key, k.Value))) { isSchemaOutOfSync = true; break; }
                }
                return isSchemaOutOfSync;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the key carries a reserved suffix. The dropdown and select-box
        /// suffixes count only when the argument type is allowed for that kind of list. The
        /// parent-list suffix counts for any type, even a null argument.
        /// </summary>
        private bool IsKeyContainsReservedName(string componentKey, Argument argument)
        {
          
            if (componentKey.EndsWith(Constants.DropdownListSuffix))
            {
                if (Utils.IsAllowedDropdownType(argument?.ArgumentType)) { return true; }
            }
            if (componentKey.EndsWith(Constants.DropdownListSuffix))
            {
                if (Utils.IsAllowedChildDropdownType(argument?.ArgumentType)) { return true; }
            }
            // The parent-list suffix needs no type check.
            if (componentKey.EndsWith(Constants.DropdownListParentSuffix))
            {
                return true;
            }
            if (componentKey.EndsWith(Constants.SelectBoxesSuffix))
            {
                if (Utils.IsAllowedDropdownType(argument?.ArgumentType)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// This method creates the Input Collection from the input fields and also return the dropdown json collection for  those input fields
        /// </summary>
        /// <param name="fieldsCollection">This is the collection of fields available on the create form activity</param>
        /// <param name="context">This has the session stored for this activity instance </param>
        public Dictionary<string, object> GetInputValuesFromContext(Dictionary<string, Argument> fieldsCollection, ActivityContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            return _formLibraryDataHelper.ReadValueFromActivityArgs(fieldsCollection, context);
        }

        /// <summary>
        /// This method will create a list k,v pair of the input args that are available as combo/list and also passed dropdowns
        /// </summary>
        /// <param name="fieldsCollection">This is the collection of fields available on the create form activity</param>
        /// <param name="context">This has the session stored for this activity instance </param>
        public Dictionary<string, object> GetDropDownJsonFromInputCollection(Dictionary<string, Argument> fieldsCollection, ActivityContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            return _formLibraryDataHelper.ReadValueFromActivityArgsForDropdown(fieldsCollection, context);
        }

        /// <summary>
        /// This overload method renders the form with formSchema string and Collection 
        /// </summary>
        /// <param name="formSchemaJson">This is the form Schema that needs to be rendered</param>
        /// <param name="fieldsCollection">This is the collection of fields available on the create form activity to explicitly build the initial schema if the initial schema json is not passed</param>
        /// <param name="formRenderOptions">This is the render options from the form activity</param>
        /// <param name="dataJson">This is the InputDataJson</param>
        /// <param name="context">This is the Activity context of the form Activity</param>
        public string RenderForm(string formSchemaJson, Dictionary<string, Argument> fieldsCollection, string dataJson, ActivityContext context, FormRenderOptions formRenderOptions)
        {
            try
            {
                // Input values are read before the dropdown list is stored on the options, because
                // the merge below combines both.
                var inputParamCollection = GetInputValuesFromContext(fieldsCollection, context);
                formRenderOptions.FormDropDownList = GetDropDownJsonFromInputCollection(fieldsCollection, context);
                // After the merge, the dropdown and parent lists are stored on formRenderOptions.
                // So the options must be built before the form is rendered.
                inputParamCollection = MergeCollectionJsonWithDataJson(inputParamCollection, dataJson, formRenderOptions);
                var formButtonPressed = RenderForm(formSchemaJson, inputParamCollection, formRenderOptions);
                if (!string.IsNullOrWhiteSpace(formButtonPressed))
                {
                    // The submitted payload is a JSON object whose "data" property holds the
                    // answers. If "data" is absent, null is passed on as the data JSON.
                    JsonConvert.DeserializeObject<Dictionary<string, object>>(formButtonPressed).TryGetValue("data", out var formData);
                    // Outputs are written only when the form returned something. A blank reply,
                    // such as a closed form, leaves the output arguments untouched.
                    SetOutputCollectionFromJson(fieldsCollection, context, formData!=null?formData.ToString():null);
                }
                return formButtonPressed!=null?formButtonPressed.ToString():null;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Renders form by first creating a schema based on collection . 
        /// </summary>
        /// <param name="formSchemaJson">This is the form Schema json that needs to be rendered</param>
        /// <param name="inputDataJson">This is the  input data json provided</param>
        /// <param name="formRenderOptions">This is the form options.This hold options details to have the form rendered</param>
        public string RenderForm(string formSchemaJson, Dictionary<string, object> inputDataJson, FormRenderOptions formRenderOptions)
        {
            try
            {
                ConLog.Write("Form Lib - RenderForm - Start");
                ConLog.Write("Form Lib - RenderForm - Create Out of Process");
                // Like the designer path, the client is disposed on return while the field still
                // refers to it.
                using var formClient = _outofProcFormClient = _outOfProcessCreator.GetFormClient(FormHostDependencies.Paths);
                _outofProcFormClientInitialized.Set();
                ConLog.Write("Form Lib - RenderForm - Out of Proc - Created");
                _outofProcFormClient.OnFormSubmited += (sender, e) =>
                {
                    OnFormSubmited?.Invoke(sender, e);
                };
                // The host's process id is set before the options are serialized so that it
                // travels with the render input.
                formRenderOptions.ProcessId = _outofProcFormClient.ProcessId;
                var inputData = GetInputJsonForRenderForm(formSchemaJson,inputDataJson, formRenderOptions);
                // Blocks until the out-of-process form returns its result string.
                var result =  _outofProcFormClient.RenderForm(inputData);
                ConLog.Write("Form Lib - RenderForm - End");
                return result;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// This method Maps the dataJson back to the output fields available on the form activity so that those output fields will have the latest data
        /// </summary>
        /// <param name="fieldsCollection">This is the collection of fields available on the create form activity</param>
        /// <param name="context">This has the session stored for this activity instance</param>
        /// <param name="dataJson">This is the input dataJson that contains/holds the updated data from the form</param>
        public bool SetOutputCollectionFromJson(Dictionary<string, Argument> fieldsCollection, ActivityContext context, string dataJson)
        {
            try
            {
                if (context == null)
                    throw new ArgumentNullException(nameof(context));
                // All answers are read into one dictionary. Each writable argument then picks its
                // value from it by key.
                var dataDictonary = JsonConvert.DeserializeObject<Dictionary<string, object>>(dataJson);
                foreach (var item in fieldsCollection ?? new Dictionary<string, Argument>())
                {
                    // Only Out and InOut arguments receive form data. InArguments are never
                    // written back.
                    if (item.Value is OutArgument ||
                               item.Value is InOutArgument
                               )
                    {
                        _formLibraryDataHelper.SetArgumentValue(item, context, dataDictonary);
                    }
                }
                return true;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// This method Maps the data input Dictonary<string, object> back to the output fields available on the form activity so that those output fields will have the latest data
        /// </summary>
        /// <param name="fieldsCollection">This is the collection of fields available on the create form activity</param>
        /// <param name="context">This has the session stored for this activity instance</param>
        /// <param name="data">This is a dictionary containing the form output data from the form</param>
        public void SetOutputCollectionFromData(Dictionary<string, Argument> fieldsCollection, ActivityContext context, Dictionary<string, object> data)
        {
            try
            {
                foreach (var item in fieldsCollection ?? new Dictionary<string, Argument>())
                {
                    if (item.Value is OutArgument ||
                               item.Value is InOutArgument
                               )
                    {
                        _formLibraryDataHelper.SetArgumentValue(item, context, data);
                    }
                }
                return;
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Builds the data dictionary sent to the form and splits list data out of it.
        /// </summary>
        public Dictionary<string, object> MergeCollectionJsonWithDataJson(Dictionary<string, object> collection, string inputDataJson, FormRenderOptions formRenderOptions)
        {
            // When null is passed, the lists written below land on this local instance only, and
            // the caller never sees them.
            if (formRenderOptions == null)
            {
                formRenderOptions = new FormRenderOptions();
            }
            Dictionary<string, object> dropdownDict = new Dictionary<string, object >();
            Dictionary<string, object> parentDropdownDict = new Dictionary<string, object>();

            // A null or empty JSON string means no explicit data, so only the collection values
            // are used.
            Dictionary<string, object> inputDataDict = string.IsNullOrEmpty(inputDataJson) ? new Dictionary<string, object>() : JsonConvert.DeserializeObject<Dictionary<string, object>>(inputDataJson);

            // Merging Input Argument Collection with InutDataJson
            var inputkeyValuePairs = collection.Where(item => !inputDataDict.ContainsKey(item.Key));
            // Collection entries are added only when the key is missing, so explicit data JSON
            // always takes precedence.
            foreach (KeyValuePair<string, object> entry in inputkeyValuePairs)
            {
                inputDataDict.Add(entry.Key, entry.Value);
            }

            // Merging Input Dropdown Collection with InutDataJson
            var inputCollectionWithDropdown = inputDataDict.Where(item => item.Key.EndsWith(Constants.DropdownListSuffix)).ToDictionary(t => t.Key, t => t.Value);
            foreach (KeyValuePair<string, object> entry in inputCollectionWithDropdown)
            {
                // Replacing Dropdown keys from inputDataDict 
                dropdownDict.Add(entry.Key.Substring(0, entry.Key.LastIndexOf(Constants.DropdownListSuffix)), entry.Value);
                inputDataDict.Remove(entry.Key);
            }

            // Merging Dropdown Collection from RenderOptions
            if(formRenderOptions?.FormDropDownList?.Count > 0)
            {
                // Lists from the data JSON take precedence over lists computed from the activity
                // arguments.
                var dropdownParams = formRenderOptions.FormDropDownList.Where(item => !dropdownDict.ContainsKey(item.Key));
                foreach (KeyValuePair<string, object> entry in dropdownParams)
                {
                    dropdownDict.Add(entry.Key, entry.Value);
                }
            }
           
            // Merging Parent Dropdown Collection from InputDataJson
            var inputCollectionWithParentDropdown = inputDataDict.Where(item => item.Key.EndsWith(Constants.DropdownListParentSuffix)).ToDictionary(t => t.Key, t => t.Value);
            foreach (KeyValuePair<string, object> entry in inputCollectionWithParentDropdown)
            {
                // Replacing Dropdown keys from inputDataDict 
                string modifiedKey = entry.Key.Substring(0, entry.Key.LastIndexOf(Constants.DropdownListParentSuffix));
                parentDropdownDict.Add(modifiedKey, entry.Value);
                // When a dropdown list shares the parent's base name, that list becomes the parent
                // field's value and is not sent as a separate dropdown.
                if(dropdownDict.TryGetValue(modifiedKey, out object parentListValue))
                {
                    inputDataDict[entry.Key] = parentListValue;
                    dropdownDict.Remove(modifiedKey);
                }
            }
            // An empty result leaves the existing FormDropDownList in place instead of clearing
            // it.
            if (dropdownDict.Count > 0)
            {
                formRenderOptions.FormDropDownList = dropdownDict;
            }
            if (parentDropdownDict.Count > 0)
            {
                // The parent list is sent as a JSON string, while the dropdown list stays a
                // dictionary.
                formRenderOptions.FormDropDownParentList = JsonConvert.SerializeObject(parentDropdownDict);
            }

            return inputDataDict;
        }

        /// <summary>
        /// This method returns the Runtime Schema based on the form schema and input/output fields.This API is used by Integration Service to seed the form triggers with the required properties
        /// </summary>
        /// <param name="formSchemaJson">This is form schema for which runtime schema has to be generated</param>
        /// <param name="fieldsCollection">This is the collection of fields available on the create form activity to explicitly build the initial schema if the initial schema json is not passed</param>
        /// <param name="context">This is the activity context . This is passed so that the dynamic dropdown can be evaluated</param>
        /// <param name="maxColumnsForSchemaGeneration">This is optional config to have the full name of the field as column name when number is exceeded</param>
        public string GetRuntimeSchema(string formSchemaJson, Dictionary<string, Argument> fieldsCollection, ActivityContext context, int maxColumnsForSchemaGeneration = 10)
        {
            // The default of 10 is passed through unchanged. Its effect on column naming is
            // decided by the generator.
            return _formSchemaGenerator.GenerateRuntimeSchema(fieldsCollection, formSchemaJson, context, maxColumnsForSchemaGeneration);
        }

        public async Task<string> DesignFormOutOfProc(IntPtr studioHandle)
        {
            // In the host process, the culture comes from the initial render data, not from the
            // calling thread.
            SetThreadCultureInfo();
            var result = await GetFormPresenter().Design(studioHandle);
            return result;
        }

        public string RenderFormOutOfProc()
        {
            ConLog.Write("RenderFormOutOfProc - Start");
            SetThreadCultureInfo();
            var renderoptions = GetFormRenderOptionsFromRenderInputJson();
            // With no renderOptions in the initial data, the process was launched for designing.
            // It opens the designer on its own main window, waiting synchronously for the result.
            if (renderoptions == null)
            {
                return GetFormPresenter().Design(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle).Result;
            }
            return GetFormPresenter().Render(renderoptions);
        }

        public string GetFormioDisplayStrings()
        {
            return _formDesignerConfigBuilder.GetFormioLocalizationResource();
        }

        // This API will be an attended form specific to call after the Form has been rendered (InitForm and ShowWindow) and the process workflow
        // has updated the InArguments
        public void UpdateFormData(Dictionary<string, object> data, Dictionary<string, object> dropdownDataList, string dropdownParentJson, bool runDoBlockFirst)
        {
            ConLog.Write("Form Library - UpdateFormData 2 - starts");
            string input = JsonConvert.SerializeObject(new Dictionary<string, object> {
                { "InputDropdownJson", dropdownDataList },
                { "InputDataJson", data },
                { "InputDropdownParentListJson", dropdownParentJson }
            });
            // Wait for the out of proc process to be initialized
            _outofProcFormClientInitialized.WaitOne();
            _outofProcFormClient.SetFormData(input, runDoBlockFirst);
        }

        public string InitializeForm(string formSchemaJson, FormRenderOptions formRenderOptions, IOutOfProcessFormClient outOfProcessFormClient)
        {
            // Unlike SetOutOfProcessClient, this subscribes no submit or close handlers. The
            // caller must attach the client through SetOutOfProcessClient if it needs those
            // events.
            _outofProcFormClient = outOfProcessFormClient;
            _outofProcFormClientInitialized.Set();
            formRenderOptions.ProcessId = outOfProcessFormClient.ProcessId;
            // Data is sent as null here. Values arrive later through UpdateFormData, once the
            // workflow has filled its InArguments.
            var inputData = GetInputJsonForRenderForm(formSchemaJson, null, formRenderOptions);
            return outOfProcessFormClient.InitFormAndWaitToShow(inputData);
        }

        public void SetOutOfProcessClient(IOutOfProcessFormClient outOfProcessFormClient)
        {
            _outofProcFormClient = outOfProcessFormClient;
            _outofProcFormClientInitialized.Set();
            _outofProcFormClient.OnFormSubmited += (sender, e) =>
            {
                OnFormSubmited?.Invoke(sender, e);
            };
            _outofProcFormClient.OnFormClosed += (sender, e) =>
            {
                OnFormClosed?.Invoke(sender, e);
            };
        }

        /// <summary>
        /// Needs a client set beforehand, and does not wait on the initialization event.
        /// </summary>
        public void ShowWindow()
        {
            _outofProcFormClient.ShowWindow();
        }

        #endregion

        #region Internal Methods

        private string GetInputJsonForDesignForm(string formSchemaJson, FormDesignOptions formDesignOptions)
        {
            var designerConfig = _formDesignerConfigBuilder.GenerateConfigJson(formDesignOptions);
            var formTheme = _formStyles.GetDesignerStyles(formDesignOptions?.CallingActivity);
            // The default theme is looked up by name and may be null if no theme has that name.
            var defaultFormTheme = formTheme.Themes.FirstOrDefault(theme=>theme.Name== Constants.DefaultFormTheme);
            formTheme.DefaultTheme= defaultFormTheme;
            // An explicit theme from the options is kept. Otherwise the default theme is
            // serialized into it, or null if none was found.
            if (string.IsNullOrEmpty(formDesignOptions?.FormTheme))
            {
                formDesignOptions.FormTheme = defaultFormTheme != null ? JsonConvert.SerializeObject(defaultFormTheme) : null;
            }
            // The keys schema, designOptions, builderConfig, formStyle and cultureInfo form the
            // contract with the designer host.
            return JsonConvert.SerializeObject(new Dictionary<string, dynamic>
            {
                { "schema", formSchemaJson },
                { "designOptions", formDesignOptions },
                { "builderConfig", designerConfig },
                { "formStyle", formTheme },
                { "cultureInfo", Thread.CurrentThread.CurrentUICulture.Name }
            });
        }

        private string GetInputJsonForRenderForm(string formSchemaJson, Dictionary<string, dynamic> inputDataJson, FormRenderOptions formRenderOptions)
        {
            return JsonConvert.SerializeObject(GetFormDetails(formSchemaJson,inputDataJson, formRenderOptions));
        }

        private static Dictionary<string, dynamic> GetFormDetails(string formSchemaJson, Dictionary<string, dynamic> inputDataJson, FormRenderOptions formRenderOptions)
        {

            // The keys schema, data, renderOptions and cultureInfo form the contract with the
            // render host.
            return new Dictionary<string, dynamic>
            {
                { "schema", formSchemaJson },
                { "data", inputDataJson },
                { "renderOptions", formRenderOptions },
                { "cultureInfo", Thread.CurrentThread.CurrentUICulture.Name }
            };
        }

        private FormRenderOptions GetFormRenderOptionsFromRenderInputJson()
        {
            // Returns null when the initial data has no renderOptions, which RenderFormOutOfProc
            // treats as design mode.
            return FormServer.Instance.GetInitialRenderData().GetValue("renderOptions")?.ToObject<FormRenderOptions>();
        }

        private string GenerateSchema(Dictionary<string, Argument> formFieldsCollection, string existingSchemaJson, FormDesignOptions options)
        {
            return _formSchemaGenerator.GenerateSchema(formFieldsCollection, options, existingSchemaJson);
        }

        private IFormPresenter GetFormPresenter()
        {
            // Created lazily, so that a presenter injected through the constructor is kept.
            if (_formPresenter == null)
            {
                _formPresenter = new UiPath.Form.Host.Local.FormPresenter();
            }
            return _formPresenter;
        }

        private void SetThreadCultureInfo()
        {
            var langName = FormServer.Instance.GetInitialRenderData().GetValue("cultureInfo")?.ToString();
            SetThreadCultureInfo(langName);
        }

        private void SetThreadCultureInfo(string langName)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(langName);
        }

        private void SetStudioTheme(FormDesignOptions formDesignOption)
        {
            // A theme already set on the options is kept. Only an empty one is filled from the
            // designer registry, and it may stay null.
            if (string.IsNullOrEmpty(formDesignOption.StudioTheme))
            {
                formDesignOption.StudioTheme = WorkflowDesignerContractRegistry.Instance?.Info?.CurrentTheme;
            }
        }
        #endregion
    }
    #endregion

    #region Form Library Service
    /// <summary>
    /// Has the methods that has to be referenced by the Form Library UI for designer/render actions
    /// </summary>
    public class FormLibraryService : IRegisterMetadata, IFormLibraryDesignerService, IFormLibraryRendererService
    {
        #region Private Properties

        private readonly IFormLibrary _formLibrary;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses the Form.io-backed default library.
        /// </summary>
        public FormLibraryService() : this(new FormLibrary()) { }

        public FormLibraryService(IFormLibrary formLibrary)
        {
            _formLibrary = formLibrary;
        }
        #endregion

        #region Public Methods
        public void Register()
        {
            // One instance is registered as the singleton for both designer and renderer roles, so
            // both share the same library.
            ServiceLocator.Instance.RegisterSingleton<IFormLibraryDesignerService>(this);
            ServiceLocator.Instance.RegisterSingleton<IFormLibraryRendererService>(this);
        }

        public FormModel DesignForm(Dictionary<string, Argument> fieldsCollection, FormDesignOptions formDesignOptions, string existingFormSchemaJson = null)
        {
            return _formLibrary.DesignForm(fieldsCollection, formDesignOptions, existingFormSchemaJson);
        }

        public FormModel DesignForm(string formSchemaJson, FormDesignOptions formDesignOptions)
        {
            return _formLibrary.DesignForm(formSchemaJson, formDesignOptions);
        }

        public string GetFormioDisplayStrings()
        {
            return _formLibrary.GetFormioDisplayStrings();
        }

        public string GetRuntimeSchema(string formSchemaJson, Dictionary<string, Argument> fieldsCollection, ActivityContext context, int MaxColumnsForSchemaGeneration = 10)
        {
            return _formLibrary.GetRuntimeSchema(formSchemaJson, fieldsCollection, context, MaxColumnsForSchemaGeneration);
        }

        public Dictionary<string, object> GetInputValuesFromContext(Dictionary<string, Argument> fieldsCollection, ActivityContext context)
        {
            return _formLibrary.GetInputValuesFromContext(fieldsCollection, context);
        }

        public bool IsSchemaOutOfSyncWithFieldCollection(string formSchemaJson, Dictionary<string, Argument> fieldsCollection)
        {
            return _formLibrary.IsSchemaOutOfSyncWithFieldCollection(formSchemaJson, fieldsCollection);
        }

        public string RenderForm(string formSchemaJson, Dictionary<string, Argument> fieldsCollection, string inputDatJson, ActivityContext context, FormRenderOptions formRenderOptions)
        {
            return _formLibrary.RenderForm(formSchemaJson, fieldsCollection, inputDatJson, context, formRenderOptions);
        }

        public string RenderForm(string formSchemaJson, Dictionary<string, object> inputDataJson, FormRenderOptions formRenderOptions)
        {
            return _formLibrary.RenderForm(formSchemaJson, inputDataJson, formRenderOptions);
        }

        public bool SetOutputCollectionFromJson(Dictionary<string, Argument> fieldsCollction, ActivityContext context, string dataJson)
        {
            return _formLibrary.SetOutputCollectionFromJson(fieldsCollction, context, dataJson);
        }
        #endregion
    }

    #endregion
}
