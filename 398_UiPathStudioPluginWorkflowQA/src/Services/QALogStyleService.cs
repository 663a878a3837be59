/*
 * Supplies log style keys that mark assertion results in the log view. On construction it merges
 * the plugin's resource dictionary into the application resources, so those keys can be resolved.
 * Failed assertions are checked before passed ones, and other entries get null.
 */
using System;
using System.Windows;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Plugin.Workflow.QA.Extensions;
using UiPath.Studio.Contracts.Logs.Services;

namespace UiPath.Studio.Plugin.Workflow.QA.Services
{
    internal class QALogStyleService : ILogStyleService
    {
        public int Priority { get; } = 500;
        public QALogStyleService()
        {
            // Construction requires Application.Current to exist, and each instance adds another
            // merged dictionary.
            var resourceDictionary = new ResourceDictionary
            {
                Source = new Uri("/UiPath.Studio.Plugin.Workflow.QA;component/Resources/Generic.xaml", UriKind.Relative)
            };
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
        }

        public string GetTextBlockStyleKey(ILogEntryViewModel logEntryViewModel)
        {
            if (logEntryViewModel.IsAssertFail())
            {
                return "AssertFailLogTextBlockStyle";
            }

            if (logEntryViewModel.IsAssertPass())
            {
                return "AssertPassLogTextBlockStyle";
            }

            return null;
        }

        public string GetLabelStyleKey(ILogEntryViewModel logEntryViewModel)
        {
            if (logEntryViewModel.IsAssertFail())
            {
                return "AssertFailLogLabelStyle";
            }

            if (logEntryViewModel.IsAssertPass())
            {
                return "AssertPassLogLabelStyle";
            }

            return null;
        }
    }
}
