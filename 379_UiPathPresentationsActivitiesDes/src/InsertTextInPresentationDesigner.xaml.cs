/*
 * Code-behind for an activity designer that has no logic beyond loading its XAML-defined layout in
 * the constructor.
 */
using System.Activities.Presentation;

namespace UiPath.Presentations.Activities.Design
{
    /// <summary>
    /// Interaction logic for InsertTextInPresentationDesigner.xaml
    /// </summary>
    public partial class InsertTextInPresentationDesigner : ActivityDesigner
    {
        public InsertTextInPresentationDesigner()
        {
            InitializeComponent();
        }
    }
}
