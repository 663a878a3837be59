using System.Collections.Generic;
using UiPath.MobileAutomation.Models;

namespace UiPath.MobileAutomation.DesignTime.WebViews.Contracts
{
    /// <summary>
    /// An interface that should be implemented if using WebView controls related activities
    /// </summary>
    internal interface IWebViewNodesParser
    {
        /// <summary>
        /// Gets all the WebView tabs nodes available inside the given root node
        /// </summary>
        /// <param name="rootNode">The root node in which to look for WebView tabs</param>
        /// <returns>A collection of nodes containing webview tabs</returns>
        IList<WebViewNode> GetWebViewTabNodes(MobileElementRootNode rootNode);
    }

}
