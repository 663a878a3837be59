/*
 * Code-behind for an activity designer that does nothing beyond loading its XAML. Any behaviour
 * comes from the markup and the ActivityDesigner base class rather than from code here.
 */
using System.Activities.Presentation;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using UiPath.Presentations.Activities.Design.Properties;
using UiPath.Shared.Activities.Design.Business;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design
{
    /// <summary>
    /// Interaction logic for InsertFileDesigner.xaml
    /// </summary>
    public partial class InsertFileDesigner : ActivityDesigner
    {
        public InsertFileDesigner()
        {
            InitializeComponent();
        }
    }
}
