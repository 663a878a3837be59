/*
 * Activity designer with no code-behind logic. The constructor only calls InitializeComponent, so
 * its appearance and bindings all come from the companion XAML file.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Activities.Presentation.Toolbox;
using System.Activities;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for LogDesigner.xaml
    /// </summary>
    public partial class LogDesigner : ActivityDesigner
    {
        public LogDesigner()
        {
            InitializeComponent();
        }
    }
}
