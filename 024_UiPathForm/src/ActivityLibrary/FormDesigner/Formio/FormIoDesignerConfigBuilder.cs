/*
 * Builds the JSON configuration that drives the form.io form designer. GenerateConfigJson resolves
 * the allowed controls into custom builder sections. It then loads edit-form properties and
 * localization strings from embedded resources for the current UI culture and serializes
 * everything into one object with camel-cased property names. The four built-in sections are set
 * to null and replaced by custom sections holding only matching components, and the first
 * non-empty section is the only one marked open. Localization resources fall back to English when
 * none exists for the culture's name.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;
using UiPath.Form.ActivityLibrary.FormDesigner.Formio.Config.Model;
using UiPath.Form.ActivityLibrary.Interface;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UiPath.Form.ActivityLibrary.FormDesigner.Formio
{
    public class FormIoDesignerConfigBuilder:IFormDesignerConfigBuilder
    {
        /// <summary>
        /// Compared with CallingActivity values to choose the task-specific edit properties here
        /// and to enable the file component in File.
        /// </summary>
        public const string CallingActivityNameForTask = "TASK";
        
        public string GenerateConfigJson(FormDesignOptions formDesignOptions)
        {
            // Null options pass null controls and a null calling activity, which yields the
            // default controls and the general edit form.
            return GenerateConfigJson(formDesignOptions?.VisibleFormControls, formDesignOptions?.CallingActivity);
        }

        public string GetFormioLocalizationResource()
        {
            var currentCulture = Thread.CurrentThread.CurrentUICulture;
            // Returns only the form.io strings, wrapped in an object with one property named after
            // the culture, such as en-US; CamelCaseNamingStrategy leaves dictionary keys alone by
            // default, so that key keeps its casing.
            return JsonConvert.SerializeObject(GetFormioLocalizationProperties(currentCulture), new JsonSerializerSettings { ContractResolver = _contractResolver });
        }

        #region  Internal Methods
        /// <summary>
        /// Builds the builder sections from controls; each custom section is created only when at
        /// least one control resolves to one of its keys.
        /// </summary>
        internal DesignerConfig Generate(IList<FormControls> controls)
        {
            // On demand show controls wouldn't be provided by activity
            if (controls == null || controls.Count == 0)
            {
                // Null or empty controls mean the activity gave no list, so the default list is
                // used.
                controls = GetDefaultControls();
            }

            // The built-in sections are nulled so that only the custom sections carry components;
            // with default serializer settings they are written as null rather than omitted.
            DesignerConfig designerConfig = new DesignerConfig()
            {
                Basic = null,
                Advanced = null,
                Layout = null,
                Data = null
            };
            // Records whether an earlier section already has components, which decides the Default
            // flag of later sections.
            bool containsContent = false;

            var filteredBasicComponentsDict = FilterComponents(_defaultBasic, controls);

            if (filteredBasicComponentsDict.Count > 0)
            {
                containsContent = true;
                SectionConfig sectionConfigForCustomLayout = new SectionConfig()
                {
                    // We return Custom object (diff from formio's expectation) because we wanted to put the
                    // Advanced / Layout / Data section in the specific position.
                    Title = "Basic Components",
                    Default = true,
                    Components = filteredBasicComponentsDict,
                };
                designerConfig.CustomBasic = sectionConfigForCustomLayout;
            }

            Dictionary<string, bool> filteredAdvancedComponentsDict = FilterComponents(_defaultAdvanced, controls);
            if (filteredAdvancedComponentsDict.Count > 0)
            {

                // Default is true only when Basic is empty. Example: controls Email and Panel give
                // no Basic section, Advanced open with email, and Layout closed with panel.
                SectionConfig sectionConfigForCustomLayout = new SectionConfig()
                {
                    Title = "Advanced",
                    Default = (filteredBasicComponentsDict.Count == 0) && (containsContent == false),
                    Components = filteredAdvancedComponentsDict,
                };

                designerConfig.CustomAdvanced = sectionConfigForCustomLayout;
                containsContent = true;
            }

            Dictionary<string, bool> filteredLayoutComponentsDict = FilterComponents(_defaultLayout, controls);
            if (filteredLayoutComponentsDict.Count > 0)
            {

                // Open only when Basic and Advanced are both empty.
                SectionConfig sectionConfigForCustomLayout = new SectionConfig()
                {
                    Title = "Layout",
                    Default = (filteredBasicComponentsDict.Count == 0) && (containsContent == false),
                    Components = filteredLayoutComponentsDict,
                };

                designerConfig.CustomLayout = sectionConfigForCustomLayout;
                containsContent = true;
            }

            Dictionary<string, bool> filteredDataComponentsDict = FilterComponents(_defaultData, controls);
            if (filteredDataComponentsDict.Count > 0)
            {

                // Open only when all three earlier sections are empty; no later code reads
                // containsContent, so it is not updated here.
                SectionConfig sectionConfigForCustomLayout = new SectionConfig()
                {
                    Title = "Data",
                    Default = (filteredBasicComponentsDict.Count == 0) && (containsContent == false),
                    Components = filteredDataComponentsDict,
                };

                designerConfig.CustomData = sectionConfigForCustomLayout;
            }

            return designerConfig;
        }

        /// <summary>
        /// CurrentUICulture is read once here and reused, so the language name and both
        /// localization objects refer to the same culture.
        /// </summary>
        internal string GenerateConfigJson(IList<FormControls> controls, string callingActivity = null)
        {
            var currentCulture = Thread.CurrentThread.CurrentUICulture;
            DesignerConfig designerConfig = Generate(controls);
            // Resources are deserialized to objects rather than kept as strings so they are nested
            // as JSON structure, not embedded as escaped strings.
            object editFormProperties = GetEditFormProperties(callingActivity);
            object i18nJsonObject = GetFormioLocalizationProperties(currentCulture);
            object designeri18nJsonObject = GetFormDesignerLocalizationProperties(currentCulture);

            // Camel casing renames class properties such as CustomBasic to customBasic, but
            // dictionary keys, including component keys like phoneNumber and the culture name, are
            // left as they are.
            var designerConfigJson = JsonConvert.SerializeObject(
                new Dictionary<string, object>
                {
                    { "builder", designerConfig },
                    { "language", currentCulture.Name },
                    { "i18n", i18nJsonObject },
                    { "designer", designeri18nJsonObject },
                    { "editForm", editFormProperties },
                    { "template", "bootstrap3" }
                },
                new JsonSerializerSettings
                {
                    ContractResolver = new DefaultContractResolver()
                    {
                        NamingStrategy = new CamelCaseNamingStrategy()
                    }
                });
            return designerConfigJson;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Keeps, in the order of controls, each control whose resolved key belongs to srcDict; a
        /// control resolving to null or to another section's key is skipped. Two controls resolving
        /// to the same key make Add throw ArgumentException.
        /// </summary>
        private static Dictionary<string, bool> FilterComponents(Dictionary<string, bool> srcDict, IList<FormControls> controls)
        {
            Dictionary<string, bool> retValue = new Dictionary<string, bool>();
            foreach (var val in controls)
            {
                var key = FormIoControls.Resolve(val);

                if (key != null && srcDict.ContainsKey(key))
                {
                    retValue.Add(key, true);
                }
            }

            return retValue;
        }
        /// <summary>
        /// Only the keys of these section tables are consulted, through ContainsKey in
        /// FilterComponents; the bool values are not read.
        /// </summary>
        private readonly Dictionary<string, bool> _defaultBasic = new Dictionary<string, bool>()
        {
            { "textfield", true},
            { "number", true},
            { "password", true},
            { "label", true},
            { "textarea", true},
            { "checkbox", true},
            { "selectboxes", true},
            { "select", true},
            { "radio", true},
            { "button", true},
            { "filePath", true},
        };

        private readonly Dictionary<string, bool> _defaultData = new Dictionary<string, bool>()
        {
            { "hidden", true},
            { "container", true},
            { "datagrid", true},
            { "datagrid2", true},
            { "datamap", true},
            { "editgrid", true},
            { "readonlygrid", true},
            { "datatable", true}
        };

        private readonly Dictionary<string, bool> _defaultLayout = new Dictionary<string, bool>()
        {
            { "columns", true},
            { "fieldset", true},
            { "panel", true},
            { "table", true},
            { "tabs", true},
            { "well", true}
        };

        private readonly Dictionary<string, bool> _defaultAdvanced = new Dictionary<string, bool>()
        {
            { "email", true},
            { "url", true},
            { "phoneNumber", true},
            { "datetime", true},
            { "day", true},
            { "time", true},
            { "currency", true},
            { "htmlelement", true},
            { "survey", true},
            { "content", true},
            { "file", true},
        };

        /// <summary>
        /// Used when the activity supplies no controls; each entry is sorted into its section
        /// through FormIoControls.Resolve.
        /// </summary>
        private IList<FormControls> GetDefaultControls()
        {
            return new List<FormControls>()
                {
                    FormControls.TextField,
                    FormControls.Number,
                    FormControls.Email,
                    FormControls.Datetime,
                    FormControls.Day,
                    FormControls.Time,
                    FormControls.Currency,
                    FormControls.Checkbox,
                    FormControls.Textarea,
                    FormControls.SelectBox,
                    FormControls.Radio,
                    FormControls.Button,
                    FormControls.Hidden,
                    FormControls.Container,
                    FormControls.DataGrid,
                    FormControls.DataGrid2,
                    FormControls.DataMap,
                    FormControls.EditGrid,
                    FormControls.ReadonlyGrid,
                    FormControls.DataTable,
                    FormControls.HtmlElement,
                    FormControls.Survey,
                    FormControls.Content,
                    FormControls.Columns,
                    FormControls.FieldSet,
                    FormControls.Panel,
                    FormControls.Table,
                    FormControls.Tabs,
                    FormControls.Well,
                    FormControls.Password,
                    FormControls.Label,
            };
        }

        private readonly DefaultContractResolver _contractResolver = new DefaultContractResolver()
        {
            NamingStrategy = new CamelCaseNamingStrategy()
        };

        private object GetEditFormProperties(string callingActivity)
        {
            // The TASK calling activity selects the task-based edit properties resource; any other
            // value, including null, selects the general one.
            var editFormJsonString = callingActivity == CallingActivityNameForTask ? System.Text.Encoding.UTF8.GetString(Properties.FileResources.FormEditPropertiesForTaskBasedForms) : System.Text.Encoding.UTF8.GetString(Properties.FileResources.FormEditProperties);
            // A blank resource gives a null editForm entry instead of a parse attempt.
            if (!string.IsNullOrWhiteSpace(editFormJsonString))
            {
                return JsonConvert.DeserializeObject(editFormJsonString);
            }

            return null;
        }

        private object GetFormioLocalizationProperties(CultureInfo currentCulture)
        {
            var jsonObject = JsonConvert.DeserializeObject(GetFormioLocalizationDisplayResource(currentCulture));
            // Nests the strings under the culture name, the same value that is sent as language.
            return new Dictionary<string, object>
            {
                { currentCulture.Name, jsonObject }
            };
        }

        private string GetFormioLocalizationDisplayResource(CultureInfo currentCulture)
        {
            var fileResourcesManager = Properties.FileResources.ResourceManager;
            var language = currentCulture.Name;
            // The resource name embeds the full culture name, so fr-FR looks for formio_i18_fr-FR,
            // and the English resource is used when that is missing.
            var resourceObject = fileResourcesManager.GetObject("formio_i18_" + language, currentCulture);
            if (resourceObject != null)
            {
                return System.Text.Encoding.UTF8.GetString(resourceObject as byte[]);
            }
            else // return default language if custom resource not found
            {
                return System.Text.Encoding.UTF8.GetString(Properties.FileResources.formio_i18_en);
            }
        }
        
        private object GetFormDesignerLocalizationProperties(CultureInfo currentCulture)
        {
            // Unlike the form.io strings, the designer strings are returned without a culture-name
            // wrapper.
            return JsonConvert.DeserializeObject(GetDesignerLocalizationDisplayResource(currentCulture));
        }

        private string GetDesignerLocalizationDisplayResource(CultureInfo currentCulture)
        {
            var fileResourcesManager = Properties.FileResources.ResourceManager;
            var language = currentCulture.Name;
            // Same lookup as the form.io strings but with the designer_i18_ prefix, falling back
            // to designer_i18_en.
            var resourceObject = fileResourcesManager.GetObject("designer_i18_" + language, currentCulture);
            if (resourceObject != null)
            {
                return System.Text.Encoding.UTF8.GetString(resourceObject as byte[]);
            }
            else // return default language if custom resource not found
            {
                return System.Text.Encoding.UTF8.GetString(Properties.FileResources.designer_i18_en);
            }
        }
        #endregion
    }
}
