/*
 * Code-behind for the Autopilot web-view panel, which shows either a placeholder, a card list with
 * a toolbar, or a single hosted element in place of the cards. ShowCards, ShowCardDetails and
 * ShowPlaceholder switch the visibility of named parts. When IsAutopilotChatEnabled is set,
 * ShowCards and ShowCardDetails hide the cards, toolbar, back button and title. The view also
 * watches the experience ribbon's visibility and reports a hide as a user dismissal, except while
 * ShowRibbon or HideRibbon are changing it themselves.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UiPath.Studio.App.Desktop.Controls;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.WebViewPanels.Views;

/// <summary>
/// Interaction logic for WebViewPanelView.xaml
/// </summary>
public partial class WebViewPanelView
{
    /// <summary>
    /// The collection is created once in the constructor and then filled or cleared in place rather
    /// than replaced.
    /// </summary>
    public static readonly DependencyPropertyKey ToolbarButtonsPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(ToolbarButtons),
        typeof(ObservableCollection<ButtonBase>), typeof(WebViewPanelView), new PropertyMetadata(null));

    public ObservableCollection<ButtonBase> ToolbarButtons =>
        (ObservableCollection<ButtonBase>)GetValue(ToolbarButtonsPropertyKey.DependencyProperty);

    public static readonly DependencyPropertyKey CardsPropertyKey = DependencyProperty.RegisterReadOnly(
        nameof(Cards),
        typeof(ObservableCollection<WebViewPanelCardControl>), typeof(WebViewPanelView), new PropertyMetadata(null));

    public ObservableCollection<WebViewPanelCardControl> Cards =>
        (ObservableCollection<WebViewPanelCardControl>)GetValue(CardsPropertyKey.DependencyProperty);

    public static readonly DependencyProperty UserNameProperty = DependencyProperty.Register(
        nameof(UserName), typeof(string), typeof(WebViewPanelView), new PropertyMetadata(null));

    public string UserName
    {
        get => (string)GetValue(UserNameProperty);
        set => SetValue(UserNameProperty, value);
    }

    /// <summary>
    /// Defaults to true. ShowCards resets it to true, and ShowCardDetails sets it from its
    /// argument.
    /// </summary>
    public static readonly DependencyProperty HeaderVisibilityProperty = DependencyProperty.Register(
        nameof(HeaderVisibility), typeof(bool), typeof(WebViewPanelView), new PropertyMetadata(true));

    public bool HeaderVisibility
    {
        get => (bool)GetValue(HeaderVisibilityProperty);
        set => SetValue(HeaderVisibilityProperty, value);
    }

    /// <summary>
    /// A plain property rather than a dependency property, so changing it does not update the
    /// layout. It is read only when a Show method or UpdatePanelTitleVisibility runs.
    /// </summary>
    public bool IsAutopilotChatEnabled
    {
        get;
        set;
    }

    public event EventHandler RibbonDismissedByUser;

    /// <summary>
    /// Set while ShowRibbon or HideRibbon change the ribbon, so those changes made by code are not
    /// reported as user dismissals.
    /// </summary>
    private bool _suppressRibbonVisibilityHandling;

    public WebViewPanelView()
    {
        // Both collections exist before InitializeComponent, so the properties are never null once
        // the view's parts are created.
        SetValue(ToolbarButtonsPropertyKey, new ObservableCollection<ButtonBase>());
        SetValue(CardsPropertyKey, new ObservableCollection<WebViewPanelCardControl>());

        InitializeComponent();

        // The descriptor lets the view watch the ribbon's Visibility value. The null-conditional
        // skips the subscription if no descriptor is found.
        DependencyPropertyDescriptor
            .FromProperty(VisibilityProperty, ExperienceRibbon.GetType())
            ?.AddValueChanged(ExperienceRibbon, OnExperienceRibbonVisibilityChanged);
    }

    private void OnExperienceRibbonVisibilityChanged(object sender, EventArgs e)
    {
        if (_suppressRibbonVisibilityHandling)
        {
            return;
        }

        // Any change to Collapsed or Hidden outside ShowRibbon or HideRibbon counts as the user
        // closing the ribbon. Becoming visible raises nothing.
        if (ExperienceRibbon.Visibility != Visibility.Visible)
        {
            RibbonDismissedByUser?.Invoke(this, EventArgs.Empty);
        }
    }

    public void ShowCardDetails(FrameworkElement element, bool isHeaderVisible)
    {
        // Runs first so the placeholder is hidden and the title updated before the parts inside
        // the content are switched.
        MakeContentVisible();

        // Hide cards panel and toolbar, show web view panel
        if (IsAutopilotChatEnabled)
        {
            // In chat mode every navigation part is collapsed, leaving only the hosted element.
            // Otherwise a back button takes the toolbar's place so the user can return to the
            // cards.
            BackButtonToolbarControl.Visibility = Visibility.Collapsed;
            ToolBarCtrl.Visibility = Visibility.Collapsed;
            CardPanel.Visibility = Visibility.Collapsed;
            RecommendedActionsTitlePanel.Visibility = Visibility.Collapsed;
        }
        else
        {
            BackButtonToolbarControl.Visibility = Visibility.Visible;
            ToolBarCtrl.Visibility = Visibility.Collapsed;
            CardPanel.Visibility = Visibility.Collapsed;
            RecommendedActionsTitlePanel.Visibility = Visibility.Collapsed;
        }

        // The element replaces whatever was hosted before, and ShowCards clears it again.
        WebViewPanel.Content = element;
        WebViewPanel.Visibility = Visibility.Visible;
        HeaderVisibility = isHeaderVisible;
    }

    public void ShowCards()
    {
        MakeContentVisible();
        // Show cards panel, hide web view panel
        if (IsAutopilotChatEnabled)
        {
            // In chat mode even the card list stays collapsed, so nothing from the cards is shown.
            BackButtonToolbarControl.Visibility = Visibility.Collapsed;
            ToolBarCtrl.Visibility = Visibility.Collapsed;
            CardPanel.Visibility = Visibility.Collapsed;
            RecommendedActionsTitlePanel.Visibility = Visibility.Collapsed;
        }
        else
        {
            BackButtonToolbarControl.Visibility = Visibility.Collapsed;
            ToolBarCtrl.Visibility = Visibility.Visible;
            CardPanel.Visibility = Visibility.Visible;
            RecommendedActionsTitlePanel.Visibility = Visibility.Visible;
        }

        WebViewPanel.Visibility = Visibility.Collapsed;
        // Clearing Content removes the previous detail element from the tree instead of only
        // hiding it.
        WebViewPanel.Content = null;
        HeaderVisibility = true;
    }

    public void ShowPlaceholder(string description)
    {
        PlaceholderDescription.Text = description;
        // Cards and ToolbarButtons are left as they are. Only PanelContent is hidden, so a later
        // Show call brings them back.
        PanelContent.Visibility = Visibility.Collapsed;
        PanelPlaceholder.Visibility = Visibility.Visible;

        UpdatePanelTitleVisibility();
    }

    public void RemoveAllContent()
    {
        // Empties both collections in place and hides all three top-level areas. Nothing is
        // visible again until a Show method is called.
        Cards.Clear();
        ToolbarButtons.Clear();
        PanelContent.Visibility = Visibility.Collapsed;
        PanelPlaceholder.Visibility = Visibility.Collapsed;
        PanelTitleHeader.Visibility = Visibility.Collapsed;
        // Goes through HideRibbon so clearing the panel is not reported as the user dismissing the
        // ribbon.
        HideRibbon();
    }

    private void MakeContentVisible()
    {
        PanelPlaceholder.Visibility = Visibility.Collapsed;
        PanelContent.Visibility = Visibility.Visible;

        UpdatePanelTitleVisibility();
    }

    private void UpdatePanelTitleVisibility()
        => PanelTitleHeader.Visibility = IsAutopilotChatEnabled ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// The only way back from details to the cards, and used only in non-chat mode, where the back
    /// button is shown.
    /// </summary>
    private void BackButton_Click(object sender, RoutedEventArgs e)
        => ShowCards();

    public void ShowRibbon(InfoBarMessage message)
    {
        // The finally block resets the flag even if ShowMessage throws. Without it, later user
        // dismissals would be ignored.
        _suppressRibbonVisibilityHandling = true;
        try
        {
            ExperienceRibbon.ShowMessage(message);
        }
        finally
        {
            _suppressRibbonVisibilityHandling = false;
        }
    }

    public void HideRibbon()
    {
        // Same guard as ShowRibbon, so this hide raises no RibbonDismissedByUser.
        _suppressRibbonVisibilityHandling = true;
        try
        {
            ExperienceRibbon.Hide();
        }
        finally
        {
            _suppressRibbonVisibilityHandling = false;
        }
    }
}
