/*
 * Holds folder paths read from this machine when the type is initialized, each paired with the
 * code expression that yields the same folder and a localized label. The table is built once, in
 * the static initializer, and then shared by all callers.
 */
namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business
{
    using System;
    using System.IO;
    using System.Linq;
    using LocalizationResources;
    class StaticStringToDynamicExpression
    {
        /// <summary>
        /// Entries keep this order: current directory, desktop, documents, user profile. Any entry
        /// whose path is empty or whitespace is dropped, so the array can hold fewer than four
        /// items. The current directory is the process working directory at the moment of
        /// initialization, not at the moment of use.
        /// </summary>
        internal static readonly StaticStringToDynamicExpression[] FilePathReplacements = new[]
        {
            new StaticStringToDynamicExpression(Directory.GetCurrentDirectory(), "Directory.GetCurrentDirectory()", strings.CurrentProjectFolder),
            new StaticStringToDynamicExpression(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)", strings.UserFolderDesktop),
            new StaticStringToDynamicExpression(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)", strings.UserFolderMyDocuments),
            new StaticStringToDynamicExpression(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)", strings.UserFolderRoot)
        }.Where(e => !string.IsNullOrWhiteSpace(e.StaticValue)).ToArray();


        public string StaticValue { get; }
        public string DynamicExpression { get; }
        public string PreviewValue { get; }

        public StaticStringToDynamicExpression(string staticValue, string dynamicExpression, string previewValue)
        {
            StaticValue = staticValue;
            DynamicExpression = dynamicExpression;
            PreviewValue = previewValue;
        }


    }
}
