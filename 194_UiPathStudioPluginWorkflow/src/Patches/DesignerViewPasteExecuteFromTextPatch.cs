/*
 * Runs before DesignerView's non-public paste handler and lets the designer paste workflow
 * activities that were copied as XAML text. When the clipboard already holds the designer's own
 * workflow formats, it returns true and the original handler pastes. Otherwise the text is parsed
 * as XAML. If its root object is a ClipboardData, its activities and metadata are put back on the
 * clipboard through ClipboardDataUtil, and CutCopyPasteHelper then pastes them. In every case
 * except the first, the event is marked handled and false is returned.
 */
using UiPath.Studio.App.Desktop.Wrappers;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Xaml;
using System.Xml;
using UiPath.Shared;
using Microsoft.CodeAnalysis;
using static ReflectionMagic.PrivateReflectionUsingDynamicExtensions;

namespace UiPath.Studio.Plugin.Workflow.Patches
{
    public class DesignerViewPasteExecuteFromTextPatch : IFrameworkPatch
    {
        /// <summary>
        /// The designer's native clipboard format names; finding either means the data needs no
        /// conversion.
        /// </summary>
        private const string WorkflowClipboardFormat = "WorkflowXamlFormat";
        private const string WorkflowClipboardFormat_TargetFramework = "WorkflowXamlFormat_TargetFramework";

        public string Id => nameof(DesignerViewPasteExecuteFromTextPatch);

        public MethodInfo MethodToPatch => typeof(DesignerView).GetMethod("OnPasteCommandExecute", BindingFlags.Instance | BindingFlags.NonPublic);

        public MethodInfo Patch => typeof(DesignerViewPasteExecuteFromTextPatch).GetMethod(nameof(OnPasteCommandExecute));

        public PatchPosition Position => PatchPosition.Before;

        public static bool OnPasteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var designerView = (DesignerView)sender;

            var data = RetriableClipboard.GetDataObject();
            // Returning true here hands the paste to the original handler unchanged, since the
            // clipboard already carries data the designer understands.
            if (data != null && (data.GetDataPresent(WorkflowClipboardFormat) || data.GetDataPresent(WorkflowClipboardFormat_TargetFramework)))
                return true;

            if (!designerView.IsReadOnly)
            {
                if (Clipboard.ContainsText(TextDataFormat.Text) || Clipboard.ContainsText(TextDataFormat.UnicodeText))
                {
                    try
                    {
                        // The clipboard is rewritten only when the text deserializes to
                        // ClipboardData, and the paste runs only after that rewrite succeeds,
                        // because DoPaste reads whatever the clipboard now holds.
                        if (ProcessCustomClipboard(RetriableClipboard.GetText(), designerView))
                        {
                            DoPaste(e, designerView);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only XML or XAML parse errors raise the patch-failed event with the
                        // parser's message; every exception is traced, and the event still ends up
                        // handled.
                        if(ex is XmlException || ex is XamlException) 
                        {
                            FrameworkPatchEvent.RaisePatchFailed(string.Format(ExceptionMessages.PastePatchFailed_Message, ex.Message));
                        }

                        ex.Trace();
                    }
                }
            }

            // Reached after a paste attempt, a failure, non-text data or a read-only designer; the
            // event is handled and false is returned in all of these.
            e.Handled = true;
            return false;
        }

        private static void DoPaste(ExecutedRoutedEventArgs e,  DesignerView designerView)
        {
            var workflowViewElement = e.OriginalSource as WorkflowViewElement;
            if (workflowViewElement!=null)
            {
                // When the command came from a workflow element, the context menu's origin is
                // translated into that element's coordinates. That point and the element are
                // passed to a non-public DoPaste overload reached through dynamic reflection.
                var elementPasteLocation = designerView.ContextMenu.TranslatePoint(new Point(0, 0), workflowViewElement);
                typeof(CutCopyPasteHelper).AsDynamicType().DoPaste(designerView.Context, elementPasteLocation, workflowViewElement);
            }
            else
            {
                // Without a source element, the public overload pastes using only the editing
                // context.
                CutCopyPasteHelper.DoPaste(designerView.Context);
            }
        }

        /// <summary>
        /// Returns false for empty text or a different root type without touching the clipboard.
        /// Otherwise it returns the result of TryPutOnClipBoard; by then the clipboard has already
        /// been cleared, even if that call fails.
        /// </summary>
        private static bool ProcessCustomClipboard(string text, DesignerView designerView)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            using (var sr = new StringReader(text))
            {
                var schemaContext = new XamlSchemaContext();
                // A cheap pre-scan on a separate reader, so ordinary text that is not
                // ClipboardData is rejected before a full XamlServices.Load; the text is read
                // twice.
                if (!IsClipboardDataRoot(text, schemaContext))
                    return false;
                using (var reader = new XamlXmlReader(sr, schemaContext))
                {
                    var root = (ClipboardData)XamlServices.Load(reader);
                    // Only Activity instances from Data are kept; other objects in the collection
                    // are dropped.
                    var data = root.Data.OfType<Activity>();
                    var metadata = root.Metadata;
                    // one time use, otherwise our previously put data is returned
                    Clipboard.Clear();
                    return ClipboardDataUtil.TryPutOnClipBoard(data, metadata, designerView.Context);
                }
            }
        }

        /// <summary>
        /// Reads nodes until the first object start and reports whether its type is ClipboardData.
        /// Text with no object node gives false, while malformed XML throws to the caller.
        /// </summary>
        private static bool IsClipboardDataRoot(string text, XamlSchemaContext schemaContext)
        {
            using (var sr = new StringReader(text))
            using (var reader = new XamlXmlReader(sr, schemaContext))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XamlNodeType.StartObject)
                        return reader.Type?.UnderlyingType == typeof(ClipboardData);
                }
            }
            return false;
        }
    }
}
