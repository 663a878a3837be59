/*
 * Designer for the check-path-exists activity; the constructor loads its XAML layout.
 */
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    public partial class CheckPathExistsDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public CheckPathExistsDesigner()
        {
            // An exception from loading the layout is caught and discarded, so the designer is
            // still constructed.
            try { 
            InitializeComponent();
            }
            catch
            {
            }
        }
    }
}
