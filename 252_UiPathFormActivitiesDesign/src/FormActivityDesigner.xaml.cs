/*
 * Lets the form activity's designer open the external form designer and store its result, and
 * keeps a JSON copy of the activity's run settings on disk. OpenFormDesigner reads literal
 * property values from the model item and asks whether to regenerate fields when the schema and
 * the field collection disagree. It then runs the designer with the host window disabled and
 * writes the returned schema, size and theme back to the activity. Once the designer has loaded,
 * every property change also calls SaveFormDataToLocalFileForStartFormActivity, which rebuilds a
 * StartFormActivityArgs from the model and overwrites the target file. OpenFormDesigner detaches
 * that handler while it writes and then saves once itself.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using System.Windows;
using System.Collections.Generic;
using UiPath.Form.Activities.Design.Properties;
using UiPath.Form.ActivityLibrary;
using UiPath.Form.ActivityLibrary.Contracts;
using FormOptions = UiPath.Form.ActivityLibrary.Contracts.FormOptions;
using UiPath.Form.Utilities;
using UiPath.Activities.Contracts;
using Newtonsoft.Json;
using System.IO;
using System.Diagnostics;

namespace UiPath.Form.Activities.Design
{
    public partial class FormActivityDesigner : ActivityDesigner
    {
        public FormActivityDesigner()
        {
            InitializeComponent();
        }

        private void ActivityDesigner_Loaded(object sender, RoutedEventArgs e)
        {

            // From here on, every property change on the activity rewrites the JSON file,
            // including edits made outside OpenFormDesigner.
            ModelItem.PropertyChanged += OnModelItemChange;

        }

        private void OnModelItemChange(Object newItem, PropertyChangedEventArgs e)
        {
            SaveFormDataToLocalFileForStartFormActivity();
        }

        /// <summary>
        /// Routed event handler that gathers the activity's current settings, runs the form
        /// designer and writes its result back to the model.
        /// </summary>
        private void OpenFormDesigner(object sender, RoutedEventArgs e)
        {
            string schema = string.Empty;
            FormModel formModel = null; 
            int? formHeight = null;
            int? formWidth = null;
            string formTheme = null;
            string cssFilePath = null;
            // Starts empty so a non-null collection is passed on when the activity has no
            // FormFieldsCollection property.
            Dictionary<string, Argument> dictionaryFormFields = new Dictionary<string, Argument>();
            var formSchemaModelProperty = ModelItem.Properties.Find("FormSchema");
            var formHeightModelProperty = ModelItem.Properties.Find("FormHeight");
            var formWidthModelProperty = ModelItem.Properties.Find("FormWidth");
            var formFieldsCollectionModelProperty =
                ModelItem.Properties.Find("FormFieldsCollection");
            var formModelThemeProperty = ModelItem.Properties.Find("FormTheme");
            var cssFileModelProperty = ModelItem.Properties.Find("LocalCSSFilePath");

            if (formSchemaModelProperty != null)
            {
                // Only a Literal<string> is read; a schema bound to an expression or left unset
                // keeps the empty default, so the designer opens with no schema.
                schema = (formSchemaModelProperty.Value?.Content?.ComputedValue as Literal<string>)?.Value ?? schema;
            }

            if (formFieldsCollectionModelProperty != null)
            {
                // Takes the live dictionary object rather than a literal; the as-cast gives null
                // if the property holds another type.
                dictionaryFormFields = (formFieldsCollectionModelProperty.Value.GetCurrentValue() as Dictionary<string, Argument>);
            }

            if (formHeightModelProperty != null)
            {
                // Height, width, theme and CSS path likewise stay null unless they hold literals,
                // and that null is passed on through the form options.
                formHeight = (formHeightModelProperty.Value?.Content?.ComputedValue as Literal<int>)?.Value ?? null;
            }

            if (formWidthModelProperty != null)
            {
                formWidth = (formWidthModelProperty.Value?.Content?.ComputedValue as Literal<int>)?.Value ?? null;
            }

            if (formModelThemeProperty != null)
            {
                formTheme = (formModelThemeProperty.Value?.Content?.ComputedValue as Literal<string>)?.Value ?? null;
            }
            
            if (cssFileModelProperty != null)
            {
                cssFilePath = (cssFileModelProperty.Value?.Content?.ComputedValue as Literal<string>)?.Value ?? null;
            }
            
            var formLibrary = new FormLibrary();
            // Bundles the size, theme and CSS settings read above with the host's current theme.
            var formOptions = new FormOptions.FormDesignOptions();
            formOptions.FormHeight = formHeight;
            formOptions.FormWidth = formWidth;
            formOptions.FormTheme = formTheme;
            // The host theme is null when the contract registry has no info.
            formOptions.StudioTheme = WorkflowDesignerContractRegistry.Instance.Info?.CurrentTheme;
            formOptions.LocalCSSFilePath = cssFilePath;
            var generateInputFieldsModelProperty = ModelItem.Properties.Find("GenerateInputFields");

            // Defaults to true when the activity has no GenerateInputFields property.
            bool generateInputFields = true;

            if (generateInputFieldsModelProperty != null)
            {
                // Compares the value's string form with "True", so a missing value or any other
                // text counts as false.
                generateInputFields = generateInputFieldsModelProperty.Value?.ToString() == "True";
            }

            // The prompt appears only when fields would be generated and the library reports the
            // schema out of sync with the field collection. Yes keeps generation on; No switches
            // to designing from the schema alone.
            if (generateInputFields && formLibrary.IsSchemaOutOfSyncWithFieldCollection(schema, dictionaryFormFields))
            {
                if (MessageBox.Show(UiPath_Form_Activities_Design.UpdateSchemaMessage, 
                    UiPath_Form_Activities_Design.UpdateSchemaTitle, 
                    MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                {
                    generateInputFields = true;
                }
                else
                {
                    generateInputFields = false;
                }
            }
            
            try
            {
                // The host window stays disabled while the form designer runs, and the finally
                // block re-enables it even if DesignForm throws.
                StudioApiHelper.DisableStudioWindow();
                if (generateInputFields)
                {
                     // With generation on, the field dictionary is passed along with the schema so
                     // fields can be built from it.
                     formModel = formLibrary.DesignForm(dictionaryFormFields, formOptions, schema);
                }
                else
                {
                    // Otherwise only the existing schema and options are handed over.
                    formModel = formLibrary.DesignForm(schema, formOptions);
                }
                
            }
            finally
            {
                StudioApiHelper.EnableStudioWindow();
            }

            // A null model means no result came back, so the activity is left unchanged and no
            // file is written.
            if (formModel == null)
                return;
            
            try
            {
                // Detached so the SetValue calls below do not each trigger a file rewrite. The
                // finally block reattaches the handler even if a write throws.
                ModelItem.PropertyChanged -= OnModelItemChange;

                // The schema is always replaced. Height, width and theme are written only when the
                // result carries them, so existing values survive a null.
                formSchemaModelProperty.SetValue(new InArgument<string>(formModel.Schema));

                if (formModel.FormHeight != null)
                {
                    formHeightModelProperty.SetValue(new InArgument<int>((int)formModel.FormHeight));
                }

                if (formModel.FormWidth != null)
                {
                    formWidthModelProperty.SetValue(new InArgument<int>((int)formModel.FormWidth));
                }

                if (formModel?.FormTheme != null)
                {
                    formModelThemeProperty.SetValue(new InArgument<string>(formModel?.FormTheme));
                }
                
                // Stores the outcome of the prompt, which the next call reads back at the
                // GenerateInputFields check.
                generateInputFieldsModelProperty.SetValue(generateInputFields);

                // Saved explicitly here because the change handler is detached at this point.
                SaveFormDataToLocalFileForStartFormActivity();
            }
            finally
            {
                ModelItem.PropertyChanged += OnModelItemChange;
            }
            
        }

        /// <summary>
        /// Writes the activity's run settings as JSON to a file named after
        /// CreateFormActivityFileName plus .json, inside the CreateFormActivityFilePath folder. It
        /// returns early when the path or name is null or when CreateFormId is missing.
        /// </summary>
        private void SaveFormDataToLocalFileForStartFormActivity()
        {
            var createFormActivityFilePath = ModelItem.Properties.Find("CreateFormActivityFilePath");
            var createFormActivityFileName = ModelItem.Properties.Find("CreateFormActivityFileName");
            
            string filePath = string.Empty;
            string fileName = string.Empty;
            if (createFormActivityFilePath != null)
            {
                // A value that is not a literal string gives null here, which stops the save
                // below; an absent property keeps the empty string.
                filePath = (createFormActivityFilePath.Value?.Content?.ComputedValue as Literal<string>)?.Value;
            }
            if (createFormActivityFileName != null)
            {
                fileName = (createFormActivityFileName.Value?.Content?.ComputedValue as Literal<string>)?.Value;
            }

            // The path and the name must both be non-null before anything is built or written.
            if (!(filePath != null && fileName != null))
                return;
            
            try
            {
                StartFormActivityArgs activityArgs = new StartFormActivityArgs();
                var createFormId = ModelItem.Properties.Find("CreateFormId");
                // CreateFormId comes from the value's string form rather than from a literal.
                activityArgs.CreateFormId = createFormId != null ? createFormId.Value?.ToString() : null;

                // Without an id, no file is created or changed.
                if (activityArgs.CreateFormId == null)
                    return;

                var formSchemaModelProperty = ModelItem.Properties.Find("FormSchema");
                var formModelThemeProperty = ModelItem.Properties.Find("FormTheme");
                var formHeightModelProperty = ModelItem.Properties.Find("FormHeight");
                var formWidthModelProperty = ModelItem.Properties.Find("FormWidth");
                
                // Each setting is copied only when its property exists and holds a literal of the
                // expected type; otherwise the field keeps whatever StartFormActivityArgs starts
                // with.
                if (formSchemaModelProperty != null)
                {
                    Literal<string> schema = formSchemaModelProperty.Value?.Content?.ComputedValue as Literal<string>;
                    activityArgs.FormSchema = schema?.Value;
                }
                
                if (formHeightModelProperty != null)
                {
                    Literal<int> formHeight =
                        formHeightModelProperty.Value?.Content?.ComputedValue as Literal<int>;
                    activityArgs.FormHeight = formHeight?.Value;
                }

                if (formWidthModelProperty != null)
                {
                    Literal<int> formWidth = formWidthModelProperty.Value?.Content?.ComputedValue as Literal<int>;
                    activityArgs.FormWidth = formWidth?.Value;
                }

                if (formModelThemeProperty != null)
                {
                    Literal<string> formTheme = formModelThemeProperty.Value?.Content?.ComputedValue as Literal<string>;
                    activityArgs.FormTheme = formTheme?.Value;
                }

                var localCssFileModelProperty = ModelItem.Properties.Find("LocalCSSFilePath");
                if (localCssFileModelProperty != null)
                {
                    Literal<string> localCssPath = localCssFileModelProperty.Value?.Content?.ComputedValue as Literal<string>;
                    activityArgs.LocalCssPath = localCssPath?.Value;
                }
                
                var disableMaximizeButtonProperty = ModelItem.Properties.Find("DisableMaximizeButton");
                if (disableMaximizeButtonProperty != null)
                {
                    // Convert.ToBoolean turns a null string into false and accepts True or False
                    // in any letter case. Any other text throws FormatException, which the outer
                    // catch logs, so no file is written on that pass.
                    activityArgs.DisableMaximizeButton = Convert.ToBoolean(disableMaximizeButtonProperty != null ? disableMaximizeButtonProperty.Value?.ToString() : null);
                }
                
                var disableMinimizeButtonProperty = ModelItem.Properties.Find("DisableMinimizeButton");
                if (disableMinimizeButtonProperty != null)
                {
                    activityArgs.DisableMinimizeButton = Convert.ToBoolean(disableMinimizeButtonProperty != null ? disableMinimizeButtonProperty.Value?.ToString() : null);
                }
                
                var runInIsolatedModeProperty = ModelItem.Properties.Find("RunInIsolatedMode");
                if (runInIsolatedModeProperty != null)
                {
                    activityArgs.RunInIsolatedMode = Convert.ToBoolean(runInIsolatedModeProperty != null ? runInIsolatedModeProperty.Value?.ToString() : null);
                }
                
                var formTitleProperty = ModelItem.Properties.Find("FormTitle");
                if (formTitleProperty != null)
                {
                    Literal<string> formTitle = formTitleProperty.Value?.Content?.ComputedValue as Literal<string>;
                    activityArgs.FormTitle = formTitle?.Value;
                }
                
                var windowPositionTopProperty = ModelItem.Properties.Find("WindowPositionTop");
                if (windowPositionTopProperty != null)
                {
                    Literal<int> windowPositionTop = windowPositionTopProperty.Value?.Content?.ComputedValue as Literal<int>;
                    // Window positions are read as Literal<int>, so a position given as an
                    // expression leaves the field null.
                    activityArgs.WindowPositionTop = windowPositionTop?.Value;
                }
                
                var windowPositionLeftProperty = ModelItem.Properties.Find("WindowPositionLeft");
                if (windowPositionLeftProperty != null)
                {
                    Literal<int> windowPositionLeft = windowPositionLeftProperty.Value?.Content?.ComputedValue as Literal<int>;
                    activityArgs.WindowPositionLeft = windowPositionLeft?.Value;
                }
                
                var readOnlyProperty = ModelItem.Properties.Find("IsReadOnly");
                if (readOnlyProperty != null)
                {
                    activityArgs.IsReadOnly = Convert.ToBoolean(readOnlyProperty != null ? readOnlyProperty.Value?.ToString() : null);
                }

                var windowStateProperty = ModelItem.Properties.Find("StartAsMinimized");
                if (windowStateProperty != null)
                {
                    activityArgs.StartAsMinimized = Convert.ToBoolean(windowStateProperty != null ? windowStateProperty.Value?.ToString() : null);
                }
                
                var disableSanitizeProperty = ModelItem.Properties.Find("DisableSanitize");
                if (disableSanitizeProperty != null)
                {
                    activityArgs.DisableSanitize = Convert.ToBoolean(disableSanitizeProperty != null ? disableSanitizeProperty.Value?.ToString() : null);
                }
                
                var iconPathProperty = ModelItem.Properties.Find("IconPath");
                if (iconPathProperty != null)
                {
                    Literal<string> iconPath = iconPathProperty.Value?.Content?.ComputedValue as Literal<string>;
                    activityArgs.IconPath = iconPath?.Value;
                }

                //write object to file
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                // For a path of forms and a name of order, the target becomes forms\order.json on
                // Windows. The extension is always appended, so a name already ending in .json
                // gets it twice.
                string completeFilePath = Path.Combine(filePath, fileName);
                completeFilePath += ".json";
                if (!File.Exists(completeFilePath))
                {
                    File.Create(completeFilePath).Close();
                }
                
                // Json.NET serializes the args with default settings, and WriteAllText replaces
                // the whole file on every save.
                string serializedJson = Newtonsoft.Json.JsonConvert.SerializeObject(activityArgs);
                File.WriteAllText(completeFilePath, serializedJson);
            }
            catch (Exception exception)
            {
                // Failures are logged through Trace and not rethrown, so a failed save does not
                // reach the designer.
                Trace.TraceError("CreateFormActivity: failed to save the data with " + exception.Message);
            }
        }
    }
}
