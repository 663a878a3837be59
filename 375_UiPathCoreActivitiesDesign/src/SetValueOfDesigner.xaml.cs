/*
 * The constructor just calls InitializeComponent. This designer's appearance and bindings come
 * entirely from its XAML.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Design;
using UiPath.Core.Activities.Design.Helpers;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities.Design
{
    public partial class SetValueOfDesigner
    {
        public SetValueOfDesigner()
        {
            InitializeComponent();
        }
    }
}
