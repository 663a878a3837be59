/*
 * Code-behind that only builds the shortcuts settings tab from XAML.
 */
namespace UiPath.ClipboardAI.Controls.Settings;


internal partial class ShortcutsTabView
{
    public ShortcutsTabView()
    {
        this.InitializeComponent();
    }
}
