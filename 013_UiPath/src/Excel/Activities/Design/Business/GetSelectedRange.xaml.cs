/*
 * Code-behind that only loads the designer's XAML and has no logic of its own.
 */
namespace UiPath.Excel.Activities.Design.Business
{
    public partial class GetSelectedRangeXDesigner
    {
        public GetSelectedRangeXDesigner()
        {
            InitializeComponent();
        }
    }
}
