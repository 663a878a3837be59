/*
 * Code-behind for a panel card control. Its card type is fixed at construction and set before
 * InitializeComponent runs.
 */
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

namespace UiPath.Studio.WebViewPanels.Views;

/// <summary>
/// Interaction logic for WebViewPanelCardControl.xaml
/// </summary>
public partial class WebViewPanelCardControl
{
    public AutopilotPanelCardType CardType
    {
        get;
        init;
    }

    public WebViewPanelCardControl(AutopilotPanelCardType cardType)
    {
        CardType = cardType;
        InitializeComponent();
    }
}
