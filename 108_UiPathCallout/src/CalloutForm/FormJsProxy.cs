/*
 * Acts as the object the embedded form page calls into. It hands the page the form schema, input
 * data, dropdown data, theme and language strings, and turns the page's callbacks into .NET
 * events. FormView fills its properties before asking the page to load, then relays the events
 * this object raises.
 */
using System;
using System.Windows;
using Newtonsoft.Json;
using UiPath.Callout.Properties;

namespace UiPath.Callout.CalloutForm
{
    internal class FormJsProxy
    {
        /// <summary>
        /// Default schema is a form with a single Ok submit button. LoadForm replaces it with the
        /// schema it is given.
        /// </summary>
        public string FormData { get; set; } = @"{
                ""display"": ""form"",
                ""components"": [
                    {
                        ""type"": ""button"",
                        ""label"": ""Ok"",
                        ""key"": ""ok"",
                        ""action"": ""submit"",
                        ""input"": true,
                        ""tableView"": true
                    }
                ]
            }";

        public FormViewStyles Styles { get; set; } = new FormViewStyles();
        public event EventHandler FormLoaded, FirstLoadDone;
        public event FormResultHandler FormResult;
        public event ThemeAppliedHandler ThemeApplied;

        /// <summary>
        /// Returns the schema, translation strings and UI language as one array. The page reads
        /// them by position, so changing the order changes which value it gets.
        /// </summary>
        public string[] GetFormData()
        {
            return new[]{
                this.FormData,
                this.FormioI18nstrings,
                this.StudioLanguage
            };
        }
        public string GetFormInputDataJson()
        {
            return this.InputDataJson;
        }

        public string GetFormInputDropdownData()
        {
            return this.InputDropdownData;
        }

        public string GetTheme()
        {
            return this.Styles.ThemeJson;
        }

        /// <summary>
        /// These are set by FormView.LoadForm before the page's loadForm() runs, and are null until
        /// then.
        /// </summary>
        public string InputDataJson { get; internal set; }

        public string FormioI18nstrings { get; internal set; }

        public string StudioLanguage { get; internal set; }

        public string InputDropdownData { get; internal set; }

        /// <summary>
        /// The page calls this with a JSON string whose data, clickedButton and dismissed fields
        /// fill FormResultArgs. Parsing happens before the subscriber check, so malformed JSON
        /// throws even when nothing listens.
        /// </summary>
        public void Result(string data)
        {
            //translate the incoming flattened object model from the javascript environment to our callout result
            dynamic obj = JsonConvert.DeserializeObject(data);
            if (FormResult == null) return;
            var args = new FormResultArgs
            {
                Data         = obj["data"],
                ButtonClicked = obj["clickedButton"],
                Dismissed    = obj["dismissed"]
            };

            // The sender is null here, as it is for the other events this class raises.
            FormResult.Invoke(null, args);
        }

        public void NotifyFormLoaded()
        {
            System.Diagnostics.Trace.WriteLine("Notify Form Loaded");
            FormLoaded?.Invoke(null, null);
        }

        public void NotifyFirstLoad()
        {
            System.Diagnostics.Trace.WriteLine("Notify First Load");
            FirstLoadDone?.Invoke(null, null);
        }

        /// <summary>
        /// Forwards the page's theme properties JSON unchanged inside ThemeAppliedArgs.
        /// </summary>
        public void NotifyThemeApplied(string themePropsJson)
        {
            System.Diagnostics.Trace.WriteLine("Theme data received:" + themePropsJson);
            ThemeApplied?.Invoke(null, new ThemeAppliedArgs(){ThemePropsJson = themePropsJson});
        }

    }
}
