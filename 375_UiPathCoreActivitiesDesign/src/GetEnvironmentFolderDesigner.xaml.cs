/*
 * Designer for the get-environment-folder activity; it has no logic beyond loading its
 * XAML-defined layout through InitializeComponent.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    public partial class GetEnvironmentFolderDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public GetEnvironmentFolderDesigner()
        {
            InitializeComponent();
        }
    }
}
