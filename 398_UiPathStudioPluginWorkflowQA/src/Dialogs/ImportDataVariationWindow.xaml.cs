/*
 * Code-behind for the import data variation dialog; it only loads its XAML-defined layout when
 * constructed.
 */
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.QA.Dialogs
{
    internal partial class ImportDataVariationWindow : BaseWindow
    {
        public ImportDataVariationWindow()
        {
            this.InitializeComponent();
        }
    }
}
