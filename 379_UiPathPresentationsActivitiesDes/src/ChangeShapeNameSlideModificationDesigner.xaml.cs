/*
 * Code-behind for an activity designer whose constructor just builds the visual tree declared in
 * its XAML.
 */
using System.Activities.Presentation;

namespace UiPath.Presentations.Activities.Design
{
    public partial class ChangeShapeNameSlideModificationDesigner : ActivityDesigner
    {
        public ChangeShapeNameSlideModificationDesigner()
        {
            InitializeComponent();
        }
    }
}
