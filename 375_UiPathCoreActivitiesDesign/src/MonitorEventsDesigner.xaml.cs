/*
 * Designer code-behind with no logic of its own. The constructor builds the visual tree declared
 * in the XAML, and everything else is defined there.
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
    public partial class MonitorEventsDesigner
    {
        public MonitorEventsDesigner()
        {
            InitializeComponent();
        }

    }
}
