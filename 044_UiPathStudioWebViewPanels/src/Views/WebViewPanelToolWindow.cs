using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.WebViewPanels.Interfaces;
using UiPath.Studio.WebViewPanels.LocalizationResources;

namespace UiPath.Studio.WebViewPanels.Views;

/// <summary>
/// The panels' tool window: a WebViewPanelView on the right, whose cards, toolbar, details, placeholder
/// and ribbon it fills. Chat is on when the profile allows it and the user chose the chat experience.
/// </summary>
internal sealed class WebViewPanelToolWindow : ToolWindowBase, IWebViewPanelToolWindow
{
    private readonly WebViewPanelView _view;
    private readonly IAutopilotExperienceService _experienceService;
    private readonly IProfile _profile;

    public WebViewPanelToolWindow(IAutopilotExperienceService experienceService, IProfile profile)
    {
        _experienceService = experienceService;
        _profile = profile;
        _view = new WebViewPanelView();
        _view.RibbonDismissedByUser += (s, e) => ExperienceRibbonDismissed?.Invoke(this, EventArgs.Empty);
        WindowContent = _view;
        SetInitialState(LayoutType.Right, ToolWindowState.CreateRightMinimized());
        RefreshChatEnabled();
    }

    public override string DisplayName => strings.WebViewPanel_DisplayName;

    public bool IsChatExperienceEnabled { get; private set; }

    public event EventHandler ExperienceRibbonDismissed;

    public void AddToolbarButton(ButtonDescription control)
    {
        _view.ToolbarButtons.Add(new Button
        {
            Content = control.Label ?? control.Text,
            ToolTip = control.Tooltip,
            Command = control.Command,
            CommandParameter = control.CommandParameter,
            IsEnabled = control.IsEnabled
        });
    }

    public IEnumerable<ButtonBase> GetToolbarButtons() => _view.ToolbarButtons.ToArray();

    public void AddCard(WebViewPanelCardControl card) => _view.Cards.Add(card);

    public void AddCards(IEnumerable<WebViewPanelCardControl> cards)
    {
        foreach (var card in cards)
        {
            _view.Cards.Add(card);
        }
    }

    public IEnumerable<WebViewPanelCardControl> GetCards() => _view.Cards.ToArray();

    public void ReplaceCards(IEnumerable<WebViewPanelCardControl> oldCards, IEnumerable<WebViewPanelCardControl> newCards)
    {
        foreach (var card in oldCards)
        {
            _view.Cards.Remove(card);
        }

        AddCards(newCards);
    }

    public void RemoveCard(WebViewPanelCardControl card) => _view.Cards.Remove(card);

    public void RemoveAllContent() => _view.RemoveAllContent();

    public void ShowCardDetails(IWebView2WpfControl webView, bool headerVisibility = true)
        => _view.ShowCardDetails(webView?.Element, headerVisibility);

    public void ShowCardDetails(FrameworkElement element, bool headerVisibility = true)
        => _view.ShowCardDetails(element, headerVisibility);

    public void ShowCards() => _view.ShowCards();

    public void ShowPlaceholder(string description) => _view.ShowPlaceholder(description);

    public void SetUserName(string userName) => _view.UserName = userName;

    public void RefreshChatEnabled()
    {
        IsChatExperienceEnabled = _profile.GetFlag("EnableAutopilotChat")
            && _experienceService.Experience == AutopilotExperience.Chat;
        _view.IsAutopilotChatEnabled = IsChatExperienceEnabled;
        OnPropertyChanged(nameof(IsChatExperienceEnabled));
    }

    public void ShowExperienceRibbon(InfoBarMessage message) => _view.ShowRibbon(message);

    public void HideExperienceRibbon() => _view.HideRibbon();
}
