/*
 * Code-behind that only loads its XAML layout; DesignerMetadata assigns it to GetActiveWindow.
 */
using System.Activities.Presentation;

namespace UiPath.Core.Activities.Design
{
    public partial class GetActiveWindowDesigner
    {
        public GetActiveWindowDesigner()
        {
             InitializeComponent();
        }
    }
}
