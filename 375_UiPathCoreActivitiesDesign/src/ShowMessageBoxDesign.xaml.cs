/*
 * Designer for the show-message-box activity; construction only loads its XAML layout, with no
 * event handlers or extra state.
 */
using System.Activities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;
using Button = System.Windows.Controls.Button;
using Control = System.Windows.Controls.Control;

namespace UiPath.Core.Activities.Design
{
    public partial class ShowMessageBoxDesign : System.Activities.Presentation.ActivityDesigner
    {
        public ShowMessageBoxDesign()
        {
            InitializeComponent();
        }
    }
}
