/*
 * Constructs the designer by loading its XAML-defined components through InitializeComponent.
 */
using System.Windows.Controls;
using UiPath.Presentations;

namespace UiPath.Presentations.Activities.Design.Interop
{
    public partial class InsertFileDesigner
    {
        public InsertFileDesigner()
        {
            this.InitializeComponent();
        }
    }
}
