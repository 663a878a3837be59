/*
 * Code-behind that only loads the control's XAML markup, and the attribute tells coverage tools to
 * skip it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Views
{
    [ExcludeFromCodeCoverage]
    public partial class NodeMenuButton
    {
        public NodeMenuButton() => InitializeComponent();
    }
}
