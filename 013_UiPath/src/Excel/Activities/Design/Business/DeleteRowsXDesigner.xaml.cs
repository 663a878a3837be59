/*
 * Designer code-behind that builds its XAML layout, then fills the delete-option combo box with
 * descriptions of the DeleteRowsOption values.
 */
namespace UiPath.Excel.Activities.Design.Business
{
    public partial class DeleteRowsXDesigner
    {
        public DeleteRowsXDesigner()
        {
            this.InitializeComponent();
            UiPath.Excel.Activities.Design.Common.LocalizedComboBox.SetDescriptions<UiPath.Excel.DeleteRowsOption>(this.DeleteOptionComboBox);
        }
    }
}
