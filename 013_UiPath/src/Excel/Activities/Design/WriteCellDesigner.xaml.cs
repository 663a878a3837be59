/*
 * Designer code-behind that builds its XAML view and, on a file-selected event, sets WorkbookPath
 * to the picked path and clears Workbook.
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
    /// Interaction logic for WriteCellDesigner.xaml
    /// </summary>
    public partial class WriteCellDesigner
    {
        public WriteCellDesigner()
        {
            InitializeComponent();
        }

        #region Private Functions

        private void FileSelected(object sender, RoutedEventArgs e)
        {
            // The cast with the null-forgiving operator requires FileSelectedRoutedEventArgs;
            // other args types would throw.
            ModelItem.Properties["WorkbookPath"].SetValue(new InArgument<string>((e as FileSelectedRoutedEventArgs)!.Path));
            // Nulling Workbook leaves the selected path as the only workbook setting.
            ModelItem.Properties["Workbook"].SetValue(null);
            // Marked handled so the event stops routing upward.
            e.Handled = true;
        }
        #endregion
    }
}
