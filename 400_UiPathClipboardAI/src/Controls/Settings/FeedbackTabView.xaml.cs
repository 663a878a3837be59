/*
 * Moves keyboard focus to the comment box when the feedback widget view model raises its focus
 * request, subscribing once on first load.
 */
namespace UiPath.ClipboardAI.Controls.Settings;

using System;
using System.Windows;
using System.Windows.Input;

using UiPath.ClipboardAI.ViewModels.Settings;

internal partial class FeedbackTabView
{
    public FeedbackTabView()
    {
        this.Loaded += this.OnLoaded;
        this.InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Detaching here keeps a later Loaded from subscribing the focus handler again.
        this.Loaded -= this.OnLoaded;
        ((FeedbackTabViewModel)this.DataContext).FeedbackWidgetViewModel.FocusCommentRequested += this.OnViewModelFocusCommentRequested;
    }

    private void OnViewModelFocusCommentRequested(object sender, EventArgs e)
    {
        Keyboard.Focus(this.RefFeedbackComment);
    }
}
