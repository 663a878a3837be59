/*
 * Code-behind with no behavior beyond loading its XAML markup, marked so that coverage measurement
 * excludes it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Views
{
    [ExcludeFromCodeCoverage]
    public partial class RemoveFilterButton
    {
        public RemoveFilterButton() => InitializeComponent();
    }
}
