/*
 * Code-behind for a BaseWindow whose constructor only loads the content declared in its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo
{
    [ExcludeFromCodeCoverage]
    public partial class ArgumentPropertiesWindow : BaseWindow
    {
        public ArgumentPropertiesWindow()
        {
            InitializeComponent();
        }
    }
}
