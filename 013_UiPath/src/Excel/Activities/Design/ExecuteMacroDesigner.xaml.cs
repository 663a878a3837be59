/*
 * Designer code-behind that loads its markup and, when a file is chosen, writes that path into the
 * activity.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Activities.Presentation;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    public partial class ExecuteMacroDesigner
    {
        public ExecuteMacroDesigner()
        {
            InitializeComponent();
        }

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // Sets WorkbookPath to a literal InArgument of the chosen path and clears Workbook, so
            // only the path is set; Handled stops further bubbling.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs).Path));
            ModelItem.Properties["Workbook"].SetValue(null);
            e.Handled = true;
        }
    }
}
