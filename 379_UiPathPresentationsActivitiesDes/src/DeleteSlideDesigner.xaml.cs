/*
 * Code-behind for an activity designer with no extra behaviour: construction loads the XAML markup
 * and nothing else is wired up.
 */
using System.Activities.Presentation;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Presentations.Activities.Design
{
    /// <summary>
    /// Interaction logic for DeleteSlideDesigner.xaml
    /// </summary>
    public partial class DeleteSlideDesigner : ActivityDesigner
    {
        public DeleteSlideDesigner()
        {
            InitializeComponent();
        }
    }
}
