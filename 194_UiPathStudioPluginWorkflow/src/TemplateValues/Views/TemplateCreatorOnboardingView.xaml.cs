/*
 * Window code-behind whose constructor only loads the layout declared in its XAML.
 */
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.Plugin.Workflow.TemplateValues.Views;

public partial class TemplateCreatorOnboardingView : BaseWindow
{
    public TemplateCreatorOnboardingView()
    {
        InitializeComponent();
    }
}
