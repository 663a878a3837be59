/*
 * Runs after DesignerView's non-public paste can-execute handler and replaces its result. Paste is
 * enabled exactly when the designer is editable and the clipboard holds plain or Unicode text.
 */
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using System.Activities.Presentation.View;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow.Patches
{
    public class DesignerViewPasteCanExecuteFromTextPatch: IFrameworkPatch
    {
        public string Id => nameof(DesignerViewPasteCanExecuteFromTextPatch);

        public MethodInfo MethodToPatch => typeof(DesignerView).GetMethod("OnPasteCommandCanExecute", BindingFlags.Instance | BindingFlags.NonPublic);

        public MethodInfo Patch => typeof(DesignerViewPasteCanExecuteFromTextPatch).GetMethod(nameof(OnPasteCommandCanExecute));
       
        public PatchPosition Position => PatchPosition.After;

        public static void OnPasteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var designerView = (DesignerView)sender;
            // CanExecute is assigned outright rather than combined with the original value, so
            // whatever the original handler decided, a read-only designer disables paste and an
            // editable one with text on the clipboard enables it.
            e.CanExecute = !designerView.IsReadOnly && (
                                                        Clipboard.ContainsText(TextDataFormat.Text) || 
                                                        Clipboard.ContainsText(TextDataFormat.UnicodeText));    

        }
    }
}
