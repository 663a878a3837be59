using System.Activities;
using System.Activities.Presentation;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xaml;

namespace UiPath.Studio.Plugin.Workflow.Patches
{
    /// <summary>
    /// Puts activities on the clipboard in the designer's own workflow format, so that the
    /// designer's paste takes them as if they had been copied in a designer.
    /// </summary>
    internal static class ClipboardDataUtil
    {
        private const string WorkflowClipboardFormat = "WorkflowXamlFormat";
        private const string WorkflowClipboardFormat_TargetFramework = "WorkflowXamlFormat_TargetFramework";

        /// <summary>
        /// False when there is no activity to put or the clipboard can't be written; the target
        /// framework of the editing context's designer goes with the data when it is known.
        /// </summary>
        public static bool TryPutOnClipBoard(IEnumerable<Activity> activities, List<object> metadata, EditingContext context)
        {
            var data = activities?.Cast<object>().ToList();
            if (data == null || data.Count == 0)
            {
                return false;
            }

            var clipboardData = new ClipboardData
            {
                Data = data,
                Metadata = metadata ?? new List<object>()
            };
            var xaml = XamlServices.Save(clipboardData);

            var dataObject = new DataObject(WorkflowClipboardFormat, xaml);
            dataObject.SetData(DataFormats.Text, xaml);
            var targetFramework = context?.Services.GetService<DesignerConfigurationService>()?.TargetFrameworkName;
            if (targetFramework != null)
            {
                dataObject.SetData(WorkflowClipboardFormat_TargetFramework, targetFramework);
            }

            try
            {
                Clipboard.SetDataObject(dataObject, true);
                return true;
            }
            catch (ExternalException)
            {
                return false;
            }
        }
    }
}
