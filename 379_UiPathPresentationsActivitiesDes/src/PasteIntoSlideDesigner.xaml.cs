/*
 * Code-behind for an activity designer whose constructor only calls InitializeComponent to build
 * the XAML layout.
 */
using System.Activities.Presentation;

namespace UiPath.Presentations.Activities.Design
{
    /// <summary>
    /// Interaction logic for PasteIntoSlideDesigner.xaml
    /// </summary>
    public partial class PasteIntoSlideDesigner : ActivityDesigner
    {
        public PasteIntoSlideDesigner()
        {
            InitializeComponent();
        }
    }
}
