/*
 * Designer for the get-row-item activity; it only loads its XAML layout.
 */
using System.Activities.Presentation.PropertyEditing;

namespace UiPath.Core.Activities.Design
{
    public partial class GetRowItemDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public GetRowItemDesigner()
        {
            InitializeComponent();
        }
    }
}
