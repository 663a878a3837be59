/*
 * Code-behind whose constructor only builds this control's visual tree from XAML.
 */
using System.Windows.Controls;

using UiPath.Studio.Activities.Api;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Views
{
    public partial class ErrorControl
    {
        public ErrorControl() => this.InitializeComponent();
    }
}
