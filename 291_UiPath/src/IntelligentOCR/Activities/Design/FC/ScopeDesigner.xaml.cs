/*
 * Code-behind for a workflow activity designer whose layout is defined in its paired XAML.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.IntelligentOCR.Activities.Design.FC
{
    public partial class ScopeDesigner : ActivityDesigner
    {
        public ScopeDesigner()
        {
           // Loads the XAML layout; without this call the designer shows nothing.
           InitializeComponent();
        }
    }
}
