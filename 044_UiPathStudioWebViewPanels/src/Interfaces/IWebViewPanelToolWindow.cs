/*
 * Declares the contract for a tool window that hosts webview panels. It covers toolbar buttons, a
 * set of cards that can be added, replaced or removed, a detail view for a webview or a WPF
 * element, a placeholder, the user name, a chat flag and an experience ribbon. It also extends
 * INotifyPropertyChanged, so bound views can observe property changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.WebViewPanels.Views;

namespace UiPath.Studio.WebViewPanels.Interfaces;

internal interface IWebViewPanelToolWindow : IToolWindow, INotifyPropertyChanged
{
    void AddToolbarButton(ButtonDescription control);
    IEnumerable<ButtonBase> GetToolbarButtons();
    void AddCard(WebViewPanelCardControl card);
    void AddCards(IEnumerable<WebViewPanelCardControl> cards);
    IEnumerable<WebViewPanelCardControl> GetCards();
    /// <summary>
    /// Takes the outgoing and incoming cards in one call, so a group can be swapped without
    /// separate remove and add calls.
    /// </summary>
    void ReplaceCards(IEnumerable<WebViewPanelCardControl> oldCards, IEnumerable<WebViewPanelCardControl> newCards);
    void RemoveCard(WebViewPanelCardControl card);
    void RemoveAllContent();
    /// <summary>
    /// Has two overloads, one for a webview control and one for any WPF element; both show the
    /// header unless told otherwise.
    /// </summary>
    void ShowCardDetails(IWebView2WpfControl webView, bool headerVisibility = true);
    void ShowCardDetails(FrameworkElement element, bool headerVisibility = true);
    void ShowCards();
    void ShowPlaceholder(string description);
    void SetUserName(string userName);
    /// <summary>
    /// Read-only here; RefreshChatEnabled is the declared way to have it re-evaluated.
    /// </summary>
    bool IsChatExperienceEnabled { get; }
    void RefreshChatEnabled();

    void ShowExperienceRibbon(InfoBarMessage message);
    void HideExperienceRibbon();
    /// <summary>
    /// Lets callers react when the ribbon shown by ShowExperienceRibbon is dismissed.
    /// </summary>
    event EventHandler ExperienceRibbonDismissed;
}
