/*
 * Designer code-behind whose only work is loading the XAML-defined layout through
 * InitializeComponent. Bindings and controls are all declared in the markup.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Toolbox;
using System.Activities.Statements;
using System.Windows;
using System.Windows.Controls;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Design;
using UiPath.Core.Activities.Design.Helpers;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities.Design
{
    public partial class OpenPageDesigner
    {
        public OpenPageDesigner()
        {
            InitializeComponent();
        }
    }
}
