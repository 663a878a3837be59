namespace UiPath.ClipboardAI.Controls.Settings;

using UiPath.ClipboardAI.PresentationFramework.InputGestures;

internal partial class GeneralTabView
{
    /// <summary>
    /// Settings tab whose behaviour lives in its XAML and bindings.
    /// </summary>
    public GeneralTabView()
    {
        this.InitializeComponent();
    }
}
