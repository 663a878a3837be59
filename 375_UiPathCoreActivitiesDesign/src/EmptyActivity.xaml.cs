/*
 * Activity designer with no logic of its own; the constructor only loads the visual content
 * defined in its XAML markup.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Drawing.Drawing2D;
using UiPath.Core.Activities.Properties;
using System.Windows.Interop;
using static UiPath.Core.Activities.Design.ClientSelectorHelper;

namespace UiPath.Core.Activities.Design
{
    public partial class EmptyActivity : System.Activities.Presentation.ActivityDesigner
    {
        public EmptyActivity()
        {
            InitializeComponent();
        }
    }
}
