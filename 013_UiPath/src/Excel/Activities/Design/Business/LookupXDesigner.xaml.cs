/*
 * Designer whose content is built only by its XAML.
 */
namespace UiPath.Excel.Activities.Design.Business
{
    public partial class LookupXDesigner
    {
        public LookupXDesigner()
        {
            InitializeComponent();

        }
    }
}
