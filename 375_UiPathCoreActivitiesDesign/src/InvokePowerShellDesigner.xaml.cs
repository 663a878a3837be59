/*
 * Activity designer whose constructor only loads its XAML layout; it adds no code-behind behavior.
 */
using System.Activities.Presentation;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for InvokePowerShellDesigner.xaml
    /// </summary>
    public partial class InvokePowerShellDesigner : ActivityDesigner
    {
        public InvokePowerShellDesigner()
        {
            InitializeComponent();
        }
    }
}
