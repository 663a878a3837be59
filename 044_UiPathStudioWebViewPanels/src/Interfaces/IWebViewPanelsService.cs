using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Activities.Api.AiRobot;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

namespace UiPath.Studio.WebViewPanels.Interfaces;

/// <summary>
///     Handles WebViewPanels, the init of them, and releasing them when necessary
/// </summary>
public interface IWebViewPanelsService
{
    /// <summary>
    /// Initialize a webview
    /// </summary>
    /// <param name="panelInfo">Panel info, containing id, url and semi-exposed event handlers</param>
    /// <param name="id">Webview/panel id</param>
    /// <param name="messageReceivedHandler">Handler which receives messages from the webview</param>
    Task InitializeWebViewPanel(WebViewSource panelInfo, string id, Func<string, Task<string>> messageReceivedHandler);

    /// <summary>
    /// Initialize a wpf panel
    /// </summary>
    /// <param name="element">Content element for the panel's ShellPane</param>
    /// <param name="id">Target panel/webview id</param>
    /// <param name="headerVisibility">WebViewPanel panel header visibility</param>
    Task InitializeWpfPanel(FrameworkElement element, string id, bool headerVisibility = true);

    /// <summary>
    /// Send a message to a webview
    /// </summary>
    /// <param name="id">Webview id</param>
    /// <param name="message">Serialized message</param>
    /// <returns>Asynchronous operation with the response</returns>
    Task<string> SendMessageToWebView(string id, string message);

    /// <summary>
    /// Register a webview card to be later used in the webview panel tool window "cards" mode
    /// </summary>
    /// <remarks>
    /// Registration of cards happens through WebViewPanelCardsService under the hood.
    /// The registered cards are used by the new UI panel to switch the panel which is being shown.
    /// </remarks>
    /// <param name="cardViewModel">viewModel which contains the html for the card and general card config</param>
    void RegisterCard(IPanelCardViewModel cardViewModel);

    /// <summary>
    /// Removes a card registered through RegisterCard, looked up by its id.
    /// </summary>
    void RemoveCard(string id);

    /// <summary>
    /// Release and remove a webview panel
    /// </summary>
    /// <param name="id">Panel to be released and removed</param>
    Task RemovePanel(string id);

    /// <summary>
    /// Replaces the registered cards of the given card type with the new set; asynchronous, so
    /// await it before showing cards.
    /// </summary>
    Task ReplaceCards(AutopilotPanelCardType cardType, IEnumerable<IPanelCardViewModel> newCards);

    /// <summary>
    /// Adds a button to the panel tool window toolbar.
    /// </summary>
    void AddToolbarButton(ButtonDescription button);

    /// <summary>
    /// Tells whether a panel with this id has already been initialized, so callers can skip a
    /// second initialization.
    /// </summary>
    bool IsPanelInitialized(string id);

    /// <summary>
    /// Show the panel in the Studio Shell and load the webview
    /// </summary>
    /// <param name="id">webview panel id</param>
    /// <param name="headerVisibility">Visibility of the WebViewPanel header bar</param>
    Task ShowPanel(string id, bool headerVisibility = true);

    /// <summary>
    /// Show the cards switcher in the panel
    /// It loads all of the cards and shows the html of the first one
    /// </summary>
    Task ShowCards();

    /// <summary>
    /// Releases the `WebView2` controls that are hosting the `WebViewPanel`s indicated by the given identifiers.
    /// </summary>
    /// <param name="webViewIds">The collection of `WebViewPanel` identifiers for which to free up the native WebView2 host controls.</param>
    /// <remarks>
    /// Disposing a `WebView2` control can be an expensive operation, and it is best to avoid doing it often. However, sometimes it may be required to free up the underlying resources.
    /// This can happen when a panel is not *physically* removed from the shell pane layout, but it is *logically* removed, i.e., it is no longer needed.
    /// </remarks>
    Task ReleaseWebViews(IEnumerable<string> webViewIds);

    /// <summary>
    /// Focus the panel
    /// </summary>
    void Focus();
}
