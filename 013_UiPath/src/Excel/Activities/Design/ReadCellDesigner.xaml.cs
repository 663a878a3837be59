/*
 * Designer code-behind that loads its XAML view and, when a file is selected, stores that path as
 * WorkbookPath and resets Workbook to null.
 */
using System.Activities;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.View;
using UiPath.Excel.Activities.Design.Properties;
using System.Windows;
using UiPath.Activities.Presentation;

namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// Interaction logic for ReadCellDesigner.xaml
    /// </summary>
    public partial class ReadCellDesigner
    {
        public ReadCellDesigner()
        {
            InitializeComponent();
        }

        #region Private Functions

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // The path is wrapped in an InArgument<string> because WorkbookPath holds a workflow
            // argument, not a plain string.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs)!.Path));
            // Nulling Workbook after setting the path leaves only one workbook source set.
            ModelItem.Properties["Workbook"].SetValue(null);
            // Handled ends routing of the event here.
            e.Handled = true;
        }
        #endregion
    }
}
