/*
 * Code-behind that only builds the general settings tab from XAML.
 */
namespace UiPath.ClipboardAI.Controls.Settings;


internal partial class GeneralTabView
{
    public GeneralTabView()
    {
        this.InitializeComponent();
    }
}
