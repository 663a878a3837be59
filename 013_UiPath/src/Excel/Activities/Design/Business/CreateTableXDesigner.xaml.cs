/*
 * Designer code-behind whose constructor just builds the layout defined in its XAML.
 */
namespace UiPath.Excel.Activities.Design.Business;

public partial class CreateTableXDesigner
{
    public CreateTableXDesigner()
    {
        InitializeComponent();
    }
}
