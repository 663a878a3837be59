/*
 * Designer code-behind whose constructor builds the XAML view and whose file-selected handler sets
 * WorkbookPath to the picked path and clears Workbook.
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
    /// Interaction logic for ReadRangeDesigner.xaml
    /// </summary>
    public partial class ReadRangeDesigner
    {
        public ReadRangeDesigner()
        {
            InitializeComponent();
        }

        #region Private Functions

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // The cast to FileSelectedRoutedEventArgs with the null-forgiving operator assumes
            // this handler only receives that args type.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs)!.Path));
            // Resetting Workbook means the chosen path alone identifies the workbook.
            ModelItem.Properties["Workbook"].SetValue(null);
            // Handled stops the event bubbling further.
            e.Handled = true;
        }
        #endregion
    }
}
