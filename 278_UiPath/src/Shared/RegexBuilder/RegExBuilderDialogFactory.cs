/*
 * Creates the regex builder dialog for a workflow model item, centred on screen, and sets the
 * current native window handle as its owner through WindowInteropHelper before returning it.
 */
using System.Windows;
using System.Windows.Interop;
using System.Activities.Presentation.Model;

namespace UiPath.Shared.RegexBuilder
{
    public static class RegExBuilderDialogFactory
    {
        public static RegExBuilderDialog New(ModelItem modelItem, string builderPatternPty, string patternPty, string modelPty, string optionPty)
        {
            var regExBuilderDialog = new RegExBuilderDialog(modelItem, builderPatternPty, patternPty, modelPty, optionPty)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            var helper = new WindowInteropHelper(regExBuilderDialog)
            {
                Owner = NativeWindow.CurrentWindowHandle()
            };

            return regExBuilderDialog;
        }
    }
}
