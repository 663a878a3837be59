/*
 * Designer for the regex extractor that edits its Configuration argument through
 * ConfigureExpressionsWindow. The click reads the argument, turns literal JSON into configuration
 * objects, and opens the window. On save the window's configuration is serialized back to JSON and
 * stored as a quoted string argument.
 */
using System;
using System.Activities;
using System.Diagnostics;
using System.Windows;
using Newtonsoft.Json;
using UiPath.IntelligentOCR.Activities.DataExtraction;
using UiPath.IntelligentOCR.Activities.DataExtraction.Regex.Configuration;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes;
using UiPath.IntelligentOCR.Activities.Properties;
using UiPath.IntelligentOCR.Activities.Utils;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.WPF;
using UiPath.TorvaVio.WPF.Dialog;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction
{
    public partial class RegexExtractorDesigner
    {
        /// <summary>
        /// Kept so OnSaveCallback can read the configuration from the open window.
        /// </summary>
        private ConfigureExpressionsWindow _configureWindow;

        public RegexExtractorDesigner()
        {
            InitializeComponent();
        }

        private async void ConfigureRegexes_Click(object sender, RoutedEventArgs e)
        {
            var (configuration, isConfigBindedToAVariable) =
                GetConfiguration();

            _configureWindow = await ConfigureExpressionsWindow.Create(
                OnSaveCallback,
                @"DocumentProcessing\taxonomy.json",
                configuration,
                isConfigBindedToAVariable);

            WindowUtils.TrySetWindowProportionalToParentSize(_configureWindow, this, 0.5, 0.5);

            _configureWindow.ShowDialog();
        }

        /// <summary>
        /// Returns an empty array when the argument is bound to a variable, or when its JSON fails
        /// to parse after logging and showing a message, so the window always receives an array.
        /// </summary>
        private (DocumentTypeExpressionConfiguration[], bool) GetConfiguration()
        {
            var (configuration, isConfigBindedToAVariable) =
                ParameterParsing.GetStringArgumentValue((InArgument<string>)ModelItem.Properties["Configuration"]?.Value?
                    .GetCurrentValue());
            DocumentTypeExpressionConfiguration[] ret;
            if (isConfigBindedToAVariable == false)
            {
                try
                {
                    ret = JsonConvert.DeserializeObject<DocumentTypeExpressionConfiguration[]>(configuration);
                }
                catch (Exception exception)
                {
                    Trace.TraceError(exception.ToString());
                    var dialogService = new ThemedDialogService();
                    dialogService.ShowMessage(
                        string.Format(UiPath_IntelligentOCR_Activities.ConfigureRegexExtractorWizard_ConfigurationIsCorrupt,
                            UiPath_IntelligentOCR_Activities.RegexExtractor_ConfigurationDisplayName));
                    ret = Array.Empty<DocumentTypeExpressionConfiguration>();
                }

            }
            else
                ret = Array.Empty<DocumentTypeExpressionConfiguration>();

            return (ret, isConfigBindedToAVariable);
        }

        private void OnSaveCallback()
        {
            var strConfig = JsonConvert.SerializeObject(_configureWindow.GetConfiguration());
            
            // Wraps the JSON in quotes and doubles each inner quote; for example [{"a":1}] becomes
            // "[{""a"":1}]".
            var escaped = '"' + strConfig.Replace("\"", "\"\"") + '"';
            // Replaces the whole Configuration argument with a new string argument, so a previous
            // variable binding is overwritten.
            ModelItem.Properties["Configuration"]
                .SetValue(Shared.Activities.Services.ArgumentFactoryHelper.CreateValueArgument<string>(escaped));
        }
    }
}
