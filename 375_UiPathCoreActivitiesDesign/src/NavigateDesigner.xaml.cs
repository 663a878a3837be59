/*
 * Code-behind for the Navigate activity designer; the constructor only loads its XAML.
 */
using System.Activities.Presentation.Model;
using System.Windows;
using System.Activities.Presentation;

namespace UiPath.Core.Activities.Design
{
    public partial class NavigateDesigner : ActivityDesigner
    {
        public NavigateDesigner() : base()
        {
            InitializeComponent();
        }
    }
}
