/*
 * Designer part whose constructor only loads its XAML-defined content.
 */
using System.Activities;

namespace UiPath.Core.Activities.Design
{
    public partial class BaseTargetDesigner
    {
        public BaseTargetDesigner()
        {
            InitializeComponent();
        }
    }
}
