namespace UiPath.MobileAutomation.Models
{
    /// <summary>
    /// A node that holds a WebView tab.
    /// </summary>
    public class WebViewNode
    {
    }
}
