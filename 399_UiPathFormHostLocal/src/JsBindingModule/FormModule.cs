/*
 * Connects a form page shown in a WebView2 control to the rest of the host, with data coming from
 * and going to the FormServer singleton. GetDesignerFormData supplies design data and points
 * FileModule at the calling activity, so custom themes can then be merged in, saved or deleted.
 * GetRenderFormData supplies render data and may open a named pipe whose messages are passed into
 * the page as button-click updates. Submitted values are kept for GetFormWithData, sent to
 * FormServer and answered with fresh data, or echoed back. GetRenderFormData must run before
 * SaveRenderData, because it sets the child-activity flag that SaveRenderData reads.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using UiPath.OutOfProcessUi.Common;
using H.Pipes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Form.ActivityLibrary.Contracts.FormOptions;
using UiPath.Form.Host.Local.Interface;
using UiPath.Form.Host.Local.JsBindingModules;
using UiPath.Form.Host.Local.JsBindingModules.Helper;
using UiPath.Form.Host.Local.Properties;
using Microsoft.Web.WebView2.Wpf;

namespace UiPath.Form.Host.Local.JsBindingModule
{
    /// <summary>
    /// Exposed to COM with an automatically generated dual interface, so every public member here
    /// is callable from outside .NET.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class FormModule
    {
        private string _outputFormJson;
        private string _outputFormJsonWithData;
        private readonly bool? _isReadOnly;
        /// <summary>
        /// Static, so the value outlives any single FormModule. If render options are absent,
        /// GetRenderFormData keeps whatever an earlier call stored.
        /// </summary>
        public static int? OutofprocProcessId { get; set; }
        private PipeServer<FormUpdateDataModel> _namedPipeServer;
        public FormServer FormServer;
        /// <summary>
        /// The {0} placeholder takes the process id. For example, id 1234 ends the pipe name with
        /// "_1234".
        /// </summary>
        private const string NamedPipeFormProcessName = "UiPath_Form_Process_NamedPipes_{0}";

        /// <summary>
        /// Set only by GetRenderFormData and read by SaveRenderData. It stays false until render
        /// options supply it.
        /// </summary>
        private bool hasChildActivities { get; set; }
        public WebView2 Browser { get; set; }

        public FormModule(bool? isReadOnly)
        {
            _isReadOnly = isReadOnly;
            FormServer = FormServer.Instance;
        }

        public string[] GetDesignerFormData()
        {
            JObject renderData = FormServer.GetInitialRenderData();

            string schema = renderData.GetValue("schema").ToString();
            // An empty schema becomes "[]", so the page always gets a JSON array.
            schema = string.IsNullOrEmpty(schema) ? "[]" : schema;

            FormDesignOptions formDesignOptions = renderData.GetValue("designOptions")?.ToObject<FormDesignOptions>();
            string builderConfig = renderData.GetValue("builderConfig").ToString();

            FormStyle formStyle = renderData.GetValue("formStyle")?.ToObject<FormStyle>();

            // Theme handling runs only when a form style exists. formDesignOptions must then be
            // present, because its CallingActivity is read without a null check.
            if(formStyle!=null)
            {
                // FileModule keeps the activity in a static field, and every one of its theme and
                // template methods throws until this has run.
                FileModule.SetActivity(formDesignOptions.CallingActivity);
                var availableCustomThemes = FileModule.GetAvailableCustomThemes();
                if (availableCustomThemes.Count > 0)
                {
                    formStyle.Themes.AddRange(availableCustomThemes);
                }
            }

            string formStyleJSON = JsonConvert.SerializeObject(formStyle);
            // Newtonsoft serializes null as the text "null", so this string and formStyleJSON are
            // never null.
            string theme = JsonConvert.SerializeObject(formDesignOptions);

            // Not awaited: templates copy in the background. When SetActivity has not been called
            // (it is called only when formStyle is present) the returned task holds the exception
            // and nothing is copied; the data below is still returned.
            FileModule.CopyTemplates();

            // The order is fixed: schema, design options, builder config, form style.
            return new string[]
            {
                schema,
                theme != null ? theme.ToString() : null,
                builderConfig != null ? builderConfig.ToString() : null,
                formStyleJSON
            };
        }

        public bool SaveCustomTheme(string inputParams)
        {
            var inputs = JsonConvert.DeserializeObject<Dictionary<string, string>>(inputParams);
            // The JSON must be an object with "theme" and "name" keys; a missing key throws.
            // FileModule must already know the activity, set by GetDesignerFormData.
            bool status = FileModule.SaveTheme(inputs["theme"], inputs["name"]);
            return status;
        }

        public bool DeleteCustomTheme(string fileName)
        {
            bool status = FileModule.DeleteTheme(fileName);
            return status;
        }

        public string[] GetRenderFormData()
        {
            ConLog.Write("Out Of Proc - RenderForm 5 - Ger Render Data");

            // These defaults are returned unchanged when the render data has no renderOptions.
            string formTheme = "";
            string formDropDownList = null;
            string formDropDownParentList = null;
            string htmlDirection = "en";
            string closeFormOnSubmit = "true";
            string enableAccessibility = "false";
            string designData = null;
            string formCustomCSSFilePath = null;

            JObject renderData = FormServer.GetInitialRenderData();
            string schema = renderData.GetValue("schema").ToString();
            JToken formData = renderData.GetValue("data");

            FormRenderOptions formRenderOptions = renderData.GetValue("renderOptions")?.ToObject<FormRenderOptions>();

            if (formRenderOptions != null)
            {
                formTheme = formRenderOptions.FormTheme;
                formDropDownList = JsonConvert.SerializeObject(formRenderOptions.FormDropDownList);
                formDropDownParentList = formRenderOptions.FormDropDownParentList;
                closeFormOnSubmit = formRenderOptions.CloseFormOnSubmit.ToString();
                enableAccessibility = formRenderOptions.EnableAccessibility.ToString();
                OutofprocProcessId = formRenderOptions.ProcessId;
                formCustomCSSFilePath = formRenderOptions.LocalCSSFilePath;
                hasChildActivities = formRenderOptions.hasChildActivities;
            }

            // A null id compares as false here, so no pipe is opened without a positive process
            // id.
            if (OutofprocProcessId > 0)
            {
                ConLog.Write("Form Module - Before Creating NP Client - starts");
                string FormServerPipeName = string.Format(NamedPipeFormProcessName, OutofprocProcessId);
                _namedPipeServer = new PipeServer<FormUpdateDataModel>(FormServerPipeName, new PipeMessageFormatter<FormUpdateDataModel>());
                _namedPipeServer.MessageReceived += (sender, e) =>
                {
                    var msg = e.Message;
                    // Messages without a button key are ignored.
                    if (string.IsNullOrEmpty(msg.TriggerButtonKey))
                    {
                        return;
                    }
                    // WebView2 must be used on its UI thread, so the script call goes through the
                    // application dispatcher. Browser must be assigned before a message arrives.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The key is JSON-serialized, so it reaches the script as a quoted,
                        // escaped string literal.
                        Browser.CoreWebView2.ExecuteScriptAsync("formUpdateForButtonClick(" + JsonConvert.SerializeObject(msg.TriggerButtonKey) + ");");
                    });
                };
                // Blocks until the server has started, so the pipe is listening before the data is
                // returned.
                _namedPipeServer.StartAsync().GetAwaiter().GetResult();

                ConLog.Write("Form Module - Before Creating NP Client - Ends");
            }


            UiPath.Form.ActivityLibrary.Contracts.ConLog.Write("Out Of Proc - RenderForm 56 - Ger Render Data return");

            // The caller relies on this order of twelve entries. designData is always null and
            // htmlDirection is always "en".
            return new[]
            {
                schema,
                formData != null ? formData.ToString() : null,
                _isReadOnly?.ToString(),
                formTheme,
                formDropDownList,
                designData,
                htmlDirection,
                closeFormOnSubmit,
                formDropDownParentList,
                formCustomCSSFilePath,
                JsonConvert.SerializeObject(formRenderOptions),
                enableAccessibility
            };
        }

        public void SaveDesignerData(object output)
        {
            // The dynamic cast converts the object to string at runtime; GetResult later returns
            // the stored value.
            _outputFormJson = (dynamic)output;
        }

        public string SaveRenderData(string inputParams)
        {
            
            ConLog.Write("Named Pipe - SaveRenderData 1 - Button Clicked");
            var inputs = JsonConvert.DeserializeObject<Dictionary<string, object>>(inputParams);

            // inputParams must contain "closeOnSubmit"; a JSON true or the string "true" both
            // convert to true.
            bool closeOnSubmit = Convert.ToBoolean(inputs["closeOnSubmit"]);

            if (closeOnSubmit)
            {
                // The whole submitted payload is kept for GetFormWithData, and the page gets an
                // empty JSON object, "{}".
                _outputFormJsonWithData = inputParams;
                return new JObject().ToString();
            }
            if(hasChildActivities)
            {
                ConLog.Write("Named Pipe - SaveRenderData 2 - Before pushing to NP Server");

                // With child activities, the submission goes to FormServer and the reply is the
                // next data message it yields.
                FormServer.PushMessage(new FormRealTimeDataModel()
                {
                    Data = inputParams
                });
                ConLog.Write("Named Pipe - SaveRenderData 3 - Waiting for new data");
                
                return GetUpdatedRenderFormData();
            }

            // Otherwise the input is echoed back unchanged.
            return inputParams;
        }
        public string CheckForRunDoBlockFirst()
        {
            return FormServer.RunDoBlockFirst.ToString();
        }
        public string GetUpdatedRenderFormData()
        {
            // The log line below is written only after this call returns.
            string updatedFormData = FormServer.TakeDataMessage();

            ConLog.Write("Named Pipe - UpdateFormData 5 - Wait Over - Data Received - ");


            return updatedFormData;
        }
        public void WriteLogs(string msg)
        {
            ConLog.Write(msg);
        }
        public Task<string> GetResult()
        {
            return Task.FromResult(_outputFormJson);
        }

        public string GetFormWithData()
        {
            return _outputFormJsonWithData;
        }

        public string GetFilePath(string extensionFilterString)
        {
            var filePathHandler = GetFilePathHandler();
            return filePathHandler.GetFilePath(extensionFilterString);
        }

        public string GetFolderPath()
        {
            var filePathHandler = GetFilePathHandler();
            return filePathHandler.GetFolderPath();
        }

        /// <summary>
        /// Virtual, so a subclass can supply another handler; this default builds a new
        /// FilePathHandler on every call.
        /// </summary>
        protected virtual IFilePathHandler GetFilePathHandler()
        {
            return new FilePathHandler(false);
        }
    }
}
