/*
 * Designer code-behind that adds no behaviour. InitializeComponent builds the visual tree from
 * XAML, and all controls and bindings live in that markup.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Toolbox;
using System.Activities.Statements;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using UiPath.Core;
using UiPath.Core.Activities.Design.Helpers;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities.Design
{
    public partial class StartApplicationDesigner
    {
        public StartApplicationDesigner()
        {
            InitializeComponent();
        }
    }
}
